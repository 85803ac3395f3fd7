/*
 * Backs a user control defined in XAML; the code adds no behaviour.
 */
#nullable enable
using System.Windows.Controls;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

/// <summary>
/// Interaction logic for EmptyInsertableItemView.xaml
/// </summary>
internal sealed partial class EmptyInsertableItemView : UserControl
{
	/// <summary>
	/// Without this call the control would show nothing.
	/// </summary>
	public EmptyInsertableItemView() => this.InitializeComponent();
}
