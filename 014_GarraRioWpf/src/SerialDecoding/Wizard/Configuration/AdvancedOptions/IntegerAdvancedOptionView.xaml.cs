/*
 * Code-behind for the integer advanced-option view; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class IntegerAdvancedOptionView : AdvancedOptionViewBase
    {
        public IntegerAdvancedOptionView()
        {
            this.InitializeComponent();
        }
    }
}
