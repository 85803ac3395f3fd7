/*
 * Code-behind for a user control whose constructor only loads its markup through
 * InitializeComponent, with no further logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Settings.Shortcuts
{
    /// <summary>
    /// Interaction logic for ShortcutsCategoryView.xaml
    /// </summary>
    internal sealed partial class ShortcutsCategoryView : UserControl
    {
        public ShortcutsCategoryView()
        {
            InitializeComponent();
        }
    }
}
