/*
 * Code-behind for the long-enum auto-complete list box; it only loads its XAML content through
 * InitializeComponent.
 */
using System.Windows;

namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration.AdvancedOptions
{
    internal sealed partial class LongEnumAutoCompleteListBoxView
    {
        public LongEnumAutoCompleteListBoxView()
        {
            this.InitializeComponent();
        }
    }
}
