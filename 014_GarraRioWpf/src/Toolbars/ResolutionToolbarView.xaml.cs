/*
 * Code-behind for the resolution toolbar, which only loads its XAML.
 */
using System.Windows.Controls;
namespace GarraRio.Wpf.Toolbars;
internal sealed partial class ResolutionToolbarView : UserControl
{
    public ResolutionToolbarView()
    {
        this.InitializeComponent();
    }
}
