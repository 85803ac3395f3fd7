using System.Windows.Controls;

namespace GarraRio.Wpf.SetupWizard.TestSelection
{
    /// <summary>
    /// Interaction logic for SetupWizardSelectTestView.xaml
    /// </summary>
    internal sealed partial class SetupWizardSelectTestView : UserControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="SetupWizardSelectTestView"/>
        /// </summary>
        public SetupWizardSelectTestView()
        {
            // Builds the content declared in the XAML, including the ChannelSettingsList items
            // control.
            InitializeComponent();
        }
    }
}
