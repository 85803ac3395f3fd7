using System.Windows.Controls;


namespace GarraRio.Wpf.ProgressBars
{
    /// <summary>
    /// Interaction logic for ProgressBarsView.xaml
    /// </summary>
    internal sealed partial class ProgressBarsView : UserControl
    {
        /// <summary>
        /// Container view for progress bars; its markup holds no content.
        /// </summary>
        public ProgressBarsView()
        {
            InitializeComponent();
        }

    }
}
