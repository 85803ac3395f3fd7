/*
 * Code-behind for a WPF user control that has no logic of its own and only loads its XAML layout.
 */
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg.OptionsPanel.FromChannel
{
    internal sealed partial class AwgImportBetweenTimeRulersView : global::System.Windows.Controls.UserControl
    {
        public AwgImportBetweenTimeRulersView()
        {
            this.InitializeComponent();
        }
    }
}
