using System.Windows.Input;
using Velbebex.ViewModels.DigitalChannels;

namespace GarraRio.Wpf.DigitalChannels
{
    /// <summary>
    /// The port group's click, which its connector hooks to the group's inner control.
    /// </summary>
    internal sealed partial class DigitalPortGroupView
    {
        /// <summary>A click on the port shows its options, as a channel's click shows the channel's.</summary>
        private void OnControlMouseDown(object sender, MouseButtonEventArgs e)
        {
            if (DataContext is DigitalPortViewModel port)
            {
                port.ShowPanel.Execute(null);
                e.Handled = true;
            }
        }
    }
}
