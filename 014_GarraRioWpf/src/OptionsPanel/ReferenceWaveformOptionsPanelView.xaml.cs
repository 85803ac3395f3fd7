/*
 * Sets up the reference-waveform options panel. The constructor loads the XAML content first, then
 * sets the panel's Title to a localized header string looked up by key.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for ReferenceWaveformOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class ReferenceWaveformOptionsPanelView : OptionPanelControl
    {
        protected static Localizer PanelLocalizer = VelbebexIoC.Default.Resolve<Localizer>("localizer");

        #region Init & Cleanup

        public ReferenceWaveformOptionsPanelView() : base()
        {
            InitializeComponent();

            // This runs after InitializeComponent, so the localized header replaces any Title the
            // XAML may have set.
            Title = PanelLocalizer.GetString("OptionsPanelReferenceWaveformsHeader");
        }
        #endregion
    }
}
