/*
 * Code-behind for a XAML-defined formula tab; the constructor just builds its markup.
 */
namespace GarraRio.Wpf.MathsChannels.ValidatingTabs
{
    using System.Diagnostics.CodeAnalysis;
    using System.Windows.Controls;

    internal sealed partial class MathsChannelFormulaView : UserControl
    {
        public MathsChannelFormulaView()
        {
            this.InitializeComponent();
        }
    }
}
