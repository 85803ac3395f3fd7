using System.Windows.Controls;

namespace GarraRio.Wpf.SetupWizard.TestSelection
{
    /// <summary>
    /// Interaction logic for SetupWizardChannelSettingsView.xaml
    /// </summary>
    internal sealed partial class SetupWizardChannelSettingsView : UserControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="SetupWizardChannelSettingsView"/>
        /// </summary>
        public SetupWizardChannelSettingsView()
        {
            // Builds the content declared in SetupWizardChannelSettingsView.xaml; the view has no
            // code behind beyond this.
            InitializeComponent();
        }
    }
}
