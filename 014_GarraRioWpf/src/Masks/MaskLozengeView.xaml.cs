/*
 * Loads the lozenge view's markup-defined content and adds no code of its own beyond that
 * initialization.
 */
using System.Linq.Expressions;
using System.Reactive.Linq;
using System.Windows;
using System.Windows.Controls;
using Velbebex.Common.Types;
using Velbebex.Common.Types.Drawing;
using Velbebex.ViewModels.Masks;

namespace GarraRio.Wpf.Masks;

/// <summary>
/// Interaction logic for MaskLozengeView.xaml
/// </summary>
internal partial class MaskLozengeView
{
    public MaskLozengeView() => this.InitializeComponent();
}
