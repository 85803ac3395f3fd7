/*
 * Code-behind for the formula editor control; it only loads its XAML markup.
 */
namespace GarraRio.Wpf.Dialogs
{
    using System.Windows.Controls;

    internal sealed partial class MathsFormulaEditorView : UserControl
    {
        public MathsFormulaEditorView()
        {
            this.InitializeComponent();
        }
    }
}
