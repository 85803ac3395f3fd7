/*
 * Code-behind for a XAML-defined details tab; the constructor only loads its markup.
 */
namespace GarraRio.Wpf.MathsChannels.ValidatingTabs
{
    using System.Windows.Controls;

    internal sealed partial class MathsChannelDetailsView : UserControl
    {
        public MathsChannelDetailsView()
        {
            this.InitializeComponent();
        }
    }
}
