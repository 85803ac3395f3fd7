/*
 * Code-behind for a XAML-defined range tab; the constructor loads its markup.
 */
namespace GarraRio.Wpf.MathsChannels.ValidatingTabs
{
    using System.Windows.Controls;

    internal sealed partial class MathsChannelRangeView : UserControl
    {
        public MathsChannelRangeView()
        {
            this.InitializeComponent();
        }
    }
}
