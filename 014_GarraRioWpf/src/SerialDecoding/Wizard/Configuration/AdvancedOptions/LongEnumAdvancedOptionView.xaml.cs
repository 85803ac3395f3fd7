/*
 * Code-behind for the long-enum advanced-option view; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class LongEnumAdvancedOptionView : AdvancedOptionViewBase
    {
        public LongEnumAdvancedOptionView()
        {
            this.InitializeComponent();
        }
    }
}
