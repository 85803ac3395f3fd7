/*
 * Code-behind for the recent files dialog view. Its constructor loads the markup-defined layout
 * and adds no logic.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.RecentFiles
{
    /// <summary>
    /// Interaction logic for RecentFilesDialogView.xaml
    /// </summary>
    internal sealed partial class RecentFilesDialogView : UserControl
    {
        public RecentFilesDialogView()
        {
            InitializeComponent();
        }
    }
}
