/*
 * Code-behind with no behaviour beyond loading the markup in the constructor.
 */
using System.Windows.Controls;

namespace GarraRio.Wpf.Masks.Toolbar
{
    internal sealed partial class MasksExportView
    {
        public MasksExportView() => this.InitializeComponent();
    }
}
