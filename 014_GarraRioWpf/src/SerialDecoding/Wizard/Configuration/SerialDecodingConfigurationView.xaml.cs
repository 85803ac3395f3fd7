namespace GarraRio.Wpf.SerialDecoding.Wizard.Configuration
{
    using System.Windows.Controls;

    /// <summary>
    ///     Interaction logic for SerialDecodingConfigurationView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingConfigurationView : UserControl
    {
        /// <summary>
        ///     Initializes a new instance of the SerialDecodingConfigurationView class.
        /// </summary>
        public SerialDecodingConfigurationView()
        {
            // Builds the configuration panel from XAML; any setup that uses its named elements
            // must follow this call.
            this.InitializeComponent();
        }
    }
}
