/*
 * Code-behind with no logic; the constructor loads the markup-defined content.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks
{
    internal sealed partial class MasksWindowOptionsPanelView
    {
        public MasksWindowOptionsPanelView() => this.InitializeComponent();
    }
}
