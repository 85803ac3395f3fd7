namespace GarraRio.Wpf.DigitalChannels.Groups
{
    /// <summary>
    /// Interaction logic for DigitalGroupDrawStyleView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupDrawStyleView
    {
        public DigitalGroupDrawStyleView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
