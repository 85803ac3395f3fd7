using System.Windows.Controls;

namespace GarraRio.Wpf.SetupWizard.Warnings
{
    /// <summary>
    /// Interaction logic for SetupWizardWarningsView.xaml
    /// </summary>
    internal sealed partial class SetupWizardWarningsView : UserControl
    {
        /// <summary>
        /// Creates an instance of the <see cref="SetupWizardWarningsView"/>
        /// </summary>
        public SetupWizardWarningsView()
        {
            // Builds the content declared in SetupWizardWarningsView.xaml; the view adds no logic
            // of its own.
            InitializeComponent();
        }
    }
}
