namespace GarraRio.Wpf.WaveformNavigator
{
    /// <summary>
    /// Interaction logic for CaptureTimeVisibilityOptionView.xaml
    /// </summary>
    internal sealed partial class CaptureTimeVisibilityOptionView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the capture-time option has no logic here.
        /// </summary>
        public CaptureTimeVisibilityOptionView()
        {
            InitializeComponent();
        }
    }
}
