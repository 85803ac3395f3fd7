/*
 * Builds the redo toolbar view from its XAML; no other logic here.
 */
namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgRedoView
    {
        public AwgRedoView()
        {
            InitializeComponent();
        }
    }
}
