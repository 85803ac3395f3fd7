/*
 * Builds the export toolbar view from its XAML; no other logic here.
 */
using Velbebex.MVVM.WPF.Unity;

namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgExportView
    {
        public AwgExportView()
        {
            InitializeComponent();
        }
    }
}
