/*
 * Code-behind for a WPF user control whose constructor only loads the layout defined in its XAML.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.Edit
{
    internal sealed partial class AwgFlipHorizontalView : global::System.Windows.Controls.UserControl
    {
        public AwgFlipHorizontalView()
        {
            this.InitializeComponent();
        }
    }
}
