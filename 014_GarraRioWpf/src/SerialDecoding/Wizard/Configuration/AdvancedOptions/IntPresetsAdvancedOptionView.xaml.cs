/*
 * Code-behind for the int-presets advanced-option view; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class IntPresetsAdvancedOptionView : AdvancedOptionViewBase
    {
        public IntPresetsAdvancedOptionView()
        {
            this.InitializeComponent();
        }
    }
}
