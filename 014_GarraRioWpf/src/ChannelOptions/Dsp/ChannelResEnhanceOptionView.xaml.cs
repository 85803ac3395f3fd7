/*
 * User control code-behind with no logic; its constructor only loads the content declared in the
 * matching XAML.
 */
using System.Windows;
using System.Windows.Controls;
using System.Windows.Markup;

namespace GarraRio.Wpf.ChannelOptions.Dsp;

/// <summary>
/// Interaction logic for ChannelResEnhanceOptionView.xaml
/// </summary>
internal sealed partial class ChannelResEnhanceOptionView : UserControl {
    public ChannelResEnhanceOptionView() {
        InitializeComponent();
    }
}
