/*
 * Code-behind for the area-select view; the constructor only loads its XAML content.
 */
#pragma warning disable CA1307

using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.ZoomOverview
{
    internal sealed partial class AwgAreaSelectView : UserControl
    {
        public AwgAreaSelectView()
        {
            InitializeComponent();
        }
    }
}
