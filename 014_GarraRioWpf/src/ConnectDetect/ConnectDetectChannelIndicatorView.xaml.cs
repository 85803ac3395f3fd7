/*
 * Code-behind for a channel indicator view whose constructor only loads its XAML markup, so its
 * content and bindings come entirely from that markup.
 */
using Velbebex.ViewModels.ConnectDetect;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.ConnectDetect
{
    /// <summary>
    /// Interaction logic for ConnectDetectChannelIndicatorView.xaml
    /// </summary>
    internal sealed partial class ConnectDetectChannelIndicatorView : UserControl
    {
        public ConnectDetectChannelIndicatorView()
        {
            InitializeComponent();
        }
    }
}
