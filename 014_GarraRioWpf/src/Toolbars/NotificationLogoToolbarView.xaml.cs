/*
 * Code-behind for the notification logo toolbar, which only loads its XAML.
 */
using System.Windows.Controls;
namespace GarraRio.Wpf.Toolbars;
internal sealed partial class NotificationLogoToolbarView : UserControl
{
    public NotificationLogoToolbarView()
    {
        this.InitializeComponent();
    }
}
