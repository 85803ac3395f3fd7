/*
 * Code-behind for a user control that sets a label's text from a localizer taken from the IoC
 * container by key. It also opens a calculator popup on left mouse presses in the preview phase.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows.Controls;
using System.Windows.Input;

namespace GarraRio.Wpf.Persistence.OptionsPanel
{
    /// <summary>
    /// Interaction logic for PersistenceDecayedIntensityView.xaml
    /// </summary>
    internal sealed partial class PersistenceDecayedIntensityView : UserControl
    {
        /// <summary>
        /// Resolved once, when the type is first used, so the container must already hold this
        /// keyed registration before the first view is built.
        /// </summary>
        private static readonly Localizer Resource = VelbebexIoC.Default.Resolve<Localizer>("DECAYED_INTENSITY_LOCALIZER");

        public PersistenceDecayedIntensityView()
        {
            InitializeComponent();
            this.PersistenceDecayedIntensity.Content = Resource.GetString("DecayedIntensityContent");
        }

        private void UserControl_PreviewMouseLeftButtonDown(object sender, MouseButtonEventArgs e)
        {
            // A false result from ShowPopup leaves the press unhandled, so the inner controls
            // still receive it.
            e.Handled = this.DecayedIntensityCalculator.ShowPopup();
        }
    }
}
