/*
 * Builds the apply toolbar view from its XAML; no other logic here.
 */
namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgApplyView
    {
        public AwgApplyView()
        {
            InitializeComponent();
        }
    }
}
