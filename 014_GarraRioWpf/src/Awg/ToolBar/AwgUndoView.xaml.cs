/*
 * Builds the undo toolbar view from its XAML; no other logic here.
 */
namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgUndoView
    {
        public AwgUndoView()
        {
            InitializeComponent();
        }
    }
}
