/*
 * Code-behind for this toolbar view, which only initialises its XAML content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks.ToolBar
{
    internal sealed partial class MasksImportView
    {
        public MasksImportView() => this.InitializeComponent();
    }
}
