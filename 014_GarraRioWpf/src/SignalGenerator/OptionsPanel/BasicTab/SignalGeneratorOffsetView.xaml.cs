/*
 * User control code-behind; construction only loads the layout declared in its XAML.
 */
namespace GarraRio.Wpf.SignalGenerator.OptionsPanel.BasicTab
{
    using System.Windows.Controls;

    internal sealed partial class SignalGeneratorOffsetView : UserControl
    {
        public SignalGeneratorOffsetView()
        {
            InitializeComponent();
        }
    }
}
