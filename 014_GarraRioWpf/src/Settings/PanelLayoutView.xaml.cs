using System.Windows.Controls;

namespace GarraRio.Wpf.Settings
{
    /// <summary>
    /// Interaction logic for PanelLayoutView.xaml
    /// </summary>
    internal sealed partial class PanelLayoutView : UserControl
    {
        /// <summary>
        /// Initializes the <see cref="PanelLayoutView"/> instance
        /// </summary>
        public PanelLayoutView()
        {
            // Builds the content declared in PanelLayoutView.xaml; no further setup is done here.
            InitializeComponent();
        }
    }
}
