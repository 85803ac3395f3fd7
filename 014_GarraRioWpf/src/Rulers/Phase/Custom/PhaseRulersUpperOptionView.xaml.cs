/*
 * Code-behind for the upper phase ruler option, where a mouse press opens the upper calculator
 * popup.
 */
using Velbebex.ViewModels.Rulers.Phase.RulersOptions;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Rulers.Phase.Custom
{
    /// <summary>
    /// Implements PhaseRulersUpperOptionView.xaml
    /// </summary>
    internal sealed partial class PhaseRulersUpperOptionView : UserControl
    {
        /// <summary>
        /// Constructor.
        /// </summary>
        public PhaseRulersUpperOptionView()
        {
            InitializeComponent();
        }

        private void OnMouseDown(object sender, MouseButtonEventArgs e)
        {
            // When ShowPopup returns false, the press stays unhandled and routes on to parent
            // elements.
            e.Handled = UpperCalculator.ShowPopup();
        }
    }
}
