/*
 * Builds the clear toolbar view from its XAML markup; no other logic here.
 */
using Velbebex.MVVM.WPF.Unity;
using System.Windows;

namespace GarraRio.Wpf.Awg.ToolBar
{
    internal sealed partial class AwgClearView
    {
        public AwgClearView()
        {
            InitializeComponent();
        }
    }
}
