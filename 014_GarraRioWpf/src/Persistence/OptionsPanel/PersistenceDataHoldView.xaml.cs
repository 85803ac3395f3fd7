/*
 * Code-behind for a user control whose constructor only loads its XAML-defined content through
 * InitializeComponent and adds no other logic.
 */
using System.Windows.Controls;


namespace GarraRio.Wpf.Persistence.OptionsPanel
{
    /// <summary>
    /// Interaction logic for PersistenceDataHoldView.xaml
    /// </summary>
    internal sealed partial class PersistenceDataHoldView : UserControl
    {
        public PersistenceDataHoldView()
        {
            InitializeComponent();
        }

    }
}
