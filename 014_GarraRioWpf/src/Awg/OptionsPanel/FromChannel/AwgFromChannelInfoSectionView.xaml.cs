/*
 * Code-behind for a WPF user control; its constructor only loads the markup-defined content
 * through InitializeComponent.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgFromChannelInfoSectionView : global::System.Windows.Controls.UserControl
    {
        public AwgFromChannelInfoSectionView()
        {
            this.InitializeComponent();
        }
    }
}
