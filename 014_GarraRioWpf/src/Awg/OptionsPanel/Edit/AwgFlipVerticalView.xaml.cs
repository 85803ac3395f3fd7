/*
 * Code-behind for a WPF user control that does nothing beyond loading its XAML-defined layout on
 * construction.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit
{
    internal sealed partial class AwgFlipVerticalView : global::System.Windows.Controls.UserControl
    {
        public AwgFlipVerticalView()
        {
            this.InitializeComponent();
        }
    }
}
