/*
 * Code-behind for a lightbox content control whose constructor only loads its XAML-defined
 * content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.MainView
{
    /// <summary>
    /// Interaction logic for MainWindowLightboxView.xaml
    /// </summary>
    internal sealed partial class MainWindowLightboxView : ContentControl
    {
        public MainWindowLightboxView()
        {
            InitializeComponent();
        }
    }
}
