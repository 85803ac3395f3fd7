/*
 * Loads the settings options panel's XAML content, then sets its Title from the localized string
 * stored under the settings header key.
 */
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.OptionsPanel
{
    /// <summary>
    /// Interaction logic for SettingsOptionsPanelView.xaml
    /// </summary>
    internal sealed partial class SettingsOptionsPanelView : OptionPanelControl
    {
        /// <summary>
        /// Every settings panel uses this one localizer; it is resolved from the IoC container
        /// before the first constructor reads it.
        /// </summary>
        protected static Localizer PanelLocalizer = VelbebexIoC.Default.Resolve<Localizer>("localizer");

        #region Init & Cleanup
        
        public SettingsOptionsPanelView() : base()
        {
            InitializeComponent();

            Title = PanelLocalizer.GetString("OptionsPanelSettingsHeader");
        }
        #endregion
    }
}
