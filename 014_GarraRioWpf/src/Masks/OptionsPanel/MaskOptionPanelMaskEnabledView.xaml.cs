/*
 * Code-behind for this option panel view; construction only builds its XAML-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks.OptionsPanel
{
    internal sealed partial class MaskOptionPanelMaskEnabledView
    {
        public MaskOptionPanelMaskEnabledView() => this.InitializeComponent();
    }
}
