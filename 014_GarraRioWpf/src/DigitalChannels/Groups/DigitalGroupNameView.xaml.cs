namespace GarraRio.Wpf.DigitalChannels.Groups
{
    /// <summary>
    /// Interaction logic for DigitalGroupNameView.xaml
    /// </summary>
    internal sealed partial class DigitalGroupNameView
    {
        public DigitalGroupNameView()
        {
            // Builds the XAML-declared elements; named parts are null until this runs.
            InitializeComponent();
        }
    }
}
