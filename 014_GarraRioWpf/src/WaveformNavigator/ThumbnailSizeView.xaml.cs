namespace GarraRio.Wpf.WaveformNavigator
{
    /// <summary>
    /// Interaction logic for ThumbnailSizeView.xaml
    /// </summary>
    internal sealed partial class ThumbnailSizeView
    {
        /// <summary>
        /// Code-behind only loads the XAML; the view has no logic of its own.
        /// </summary>
        public ThumbnailSizeView()
        {
            InitializeComponent();
        }
    }
}
