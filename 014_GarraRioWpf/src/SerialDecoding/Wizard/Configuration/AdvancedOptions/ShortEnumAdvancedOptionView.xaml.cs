/*
 * Code-behind for the short-enum advanced-option view; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class ShortEnumAdvancedOptionView : AdvancedOptionViewBase
    {
        public ShortEnumAdvancedOptionView()
        {
            this.InitializeComponent();
        }
    }
}
