/*
 * Loads a user control's XAML layout, then fills one text element with a localized string.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System.Windows.Controls;
    using Velbebex.MVVM.IoC;
    using Velbebex.MVVM.Resources;

    internal sealed partial class SignalGeneratorEnabledView : UserControl
    {
        public SignalGeneratorEnabledView()
        {
            InitializeComponent();
            // Must follow InitializeComponent, which creates the SignalGeneratorEnabled element
            // this line writes to.
            SignalGeneratorEnabled.Text = Localizer.GetString("OptionsPanelTabSignalGeneratorEnabled");
        }

        private static readonly Localizer Localizer = VelbebexIoC.Default.Resolve<Localizer>("LocalizerKey");
    }
}
