/*
 * Code-behind for a panel user control whose constructor only loads its XAML layout and adds no
 * other logic.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Persistence
{
    /// <summary>
    /// Interaction logic for PersistenceOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class PersistenceOptionsPanelView : UserControl
    {
        public PersistenceOptionsPanelView()
        {
            InitializeComponent();
        }

    }
}
