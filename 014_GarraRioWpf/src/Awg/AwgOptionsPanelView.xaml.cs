/*
 * Code-behind for the AWG options panel; its constructor only loads the control's XAML content.
 */
#pragma warning disable CA1307

using System.Diagnostics.CodeAnalysis;
using System.Windows;
using System.Windows.Controls;

namespace GarraRio.Wpf.Awg
{
    internal sealed partial class AwgOptionsPanelView : UserControl
    {
        public AwgOptionsPanelView()
        {
            InitializeComponent();
        }
    }
}
