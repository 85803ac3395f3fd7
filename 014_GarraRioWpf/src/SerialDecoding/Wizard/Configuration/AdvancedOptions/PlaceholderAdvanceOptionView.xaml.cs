/*
 * Code-behind for the placeholder advanced-option view; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class PlaceholderAdvanceOptionView : AdvancedOptionViewBase
    {
        public PlaceholderAdvanceOptionView()
        {
            this.InitializeComponent();
        }
    }
}
