/*
 * Code-behind for the recent-file item view. Its constructor only loads the view's XAML-defined
 * content.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Dialogs.RecentFiles
{
    /// <summary>
    /// Interaction logic for RecentFileItemView.xaml
    /// </summary>
    internal sealed partial class RecentFileItemView : UserControl
    {
        public RecentFileItemView()
        {
            InitializeComponent();
        }
    }
}
