/*
 * Code-behind for a WPF user control whose content is declared in its XAML.
 */
namespace GarraRio.Wpf.SerialDecoding.Wizard.Display
{
    using System.Windows.Controls;

    /// <summary>
    /// Interaction logic for SerialDecodingTimeRulersView.xaml
    /// </summary>
    internal sealed partial class SerialDecodingTimeRulersView : UserControl
    {
        public SerialDecodingTimeRulersView()
        {
            // Builds the element tree declared in the XAML; without this call the control stays
            // empty.
            this.InitializeComponent();
        }
    }
}
