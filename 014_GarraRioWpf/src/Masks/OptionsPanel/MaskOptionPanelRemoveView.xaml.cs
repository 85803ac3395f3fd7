/*
 * Code-behind holding no state; its constructor just builds the XAML layout.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks.OptionsPanel
{
    internal sealed partial class MaskOptionPanelRemoveView
    {
        public MaskOptionPanelRemoveView() => this.InitializeComponent();
    }
}
