/*
 * Builds the interaction-mode toolbar view from its XAML; no other logic here.
 */
using Velbebex.MVVM.WPF.Unity;

namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgInteractionModeView
    {
        public AwgInteractionModeView()
        {
            InitializeComponent();
        }
    }
}
