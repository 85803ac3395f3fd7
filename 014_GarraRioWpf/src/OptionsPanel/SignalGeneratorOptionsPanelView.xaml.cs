/*
 * Loads the signal-generator options panel and then labels it with a localized header, which the
 * constructor fetches by key from the IoC-resolved localizer.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for SignalGeneratorOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class SignalGeneratorOptionsPanelView : OptionPanelControl
    {
        protected static Localizer PanelLocalizer = VelbebexIoC.Default.Resolve<Localizer>("localizer");

        #region Init & Cleanup
        
        public SignalGeneratorOptionsPanelView() : base()
        {
            InitializeComponent();

            // The key must exist in the localizer's resources for a proper header to appear.
            Title = PanelLocalizer.GetString("OptionsPanelSignalGeneratorHeader");
        }
        #endregion
    }
}
