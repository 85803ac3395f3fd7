namespace GarraRio.Wpf.DigitalChannels.Groups
{
    /// <summary>
    /// Interaction logic for DigitalGroupEnableView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupEnableView
    {
        public DigitalGroupEnableView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
