namespace GarraRio.Wpf.DigitalChannels.Tabs
{
    /// <summary>
    /// Interaction logic for DigitalGroupDisplayTabView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupDisplayTabView
    {
        public DigitalGroupDisplayTabView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
