/*
 * Code-behind for a user control whose content comes entirely from its XAML.
 */
#nullable disable
using System.Windows.Controls;

namespace GarraRio.Wpf.MathsChannels.FormulaEditor.InsertItemsSections;

/// <summary>Interaction logic for InsertFormulaItemSectionsView.xaml</summary>
internal sealed partial class InsertFormulaItemSectionsView : UserControl
{
	/// <summary>
	/// Builds the markup-defined content into this control.
	/// </summary>
	public InsertFormulaItemSectionsView() => this.InitializeComponent();
}
