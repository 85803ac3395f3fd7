/*
 * Code-behind for a user control that loads its XAML and catches left mouse presses in the
 * tunnelling preview phase to open the DecayTicksCalculator popup.
 */
using System.Windows.Controls;
using System.Windows.Input;


namespace GarraRio.Wpf.Persistence.OptionsPanel
{
    /// <summary>
    /// Interaction logic for PersistenceDecayTicksView.xaml
    /// </summary>
    internal sealed partial class PersistenceDecayTicksView : UserControl
    {
        public PersistenceDecayTicksView()
        {
            InitializeComponent();
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // The press counts as handled only when ShowPopup returns true; otherwise it keeps
            // travelling to the child controls.
            e.Handled = this.DecayTicksCalculator.ShowPopup();
        }
    }
}
