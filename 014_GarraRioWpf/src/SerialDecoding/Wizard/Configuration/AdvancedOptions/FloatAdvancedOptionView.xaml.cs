/*
 * Code-behind for the float advanced-option view; it only builds the XAML-defined content through
 * InitializeComponent.
 */
using GarraRio.Wpf.Controls.Table;
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class FloatAdvancedOptionView : AdvancedOptionViewBase
    {
        public FloatAdvancedOptionView()
        {
            this.InitializeComponent();
        }
    }
}
