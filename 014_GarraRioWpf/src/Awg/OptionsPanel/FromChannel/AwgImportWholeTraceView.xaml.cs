/*
 * Code-behind for a WPF user control whose constructor only calls InitializeComponent to build the
 * XAML-declared visual tree.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgImportWholeTraceView : global::System.Windows.Controls.UserControl
    {
        public AwgImportWholeTraceView()
        {
            this.InitializeComponent();
        }
    }
}
