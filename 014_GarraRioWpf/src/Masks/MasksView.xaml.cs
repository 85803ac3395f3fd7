/*
 * Code-behind whose only work is loading the view's XAML markup in its constructor.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks
{
    internal sealed partial class MasksView
    {
        public MasksView() => this.InitializeComponent();
    }
}
