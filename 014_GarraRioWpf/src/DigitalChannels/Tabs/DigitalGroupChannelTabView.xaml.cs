namespace GarraRio.Wpf.DigitalChannels.Tabs
{
    /// <summary>
    /// Interaction logic for DigitalGroupChannelTabView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupChannelTabView
    {
        public DigitalGroupChannelTabView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
