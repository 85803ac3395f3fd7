using System;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor
{
    /// <summary>
    /// The formula being written, and the selection in it (MathsFormulaEntryView keeps its text box in step
    /// both ways); items are inserted over the selection.
    /// </summary>
    public sealed partial class MathsFormulaEntryViewModel : ViewModelBase
    {
        private string _formula = string.Empty;
        private int _selectionStart;
        private int _selectionLength;

        public string Formula
        {
            get => _formula;
            set => SetProperty(ref _formula, value ?? string.Empty);
        }

        public int SelectionStart
        {
            get => _selectionStart;
            set => SetProperty(ref _selectionStart, value);
        }

        public int SelectionLength
        {
            get => _selectionLength;
            set => SetProperty(ref _selectionLength, value);
        }

        /// <summary>
        /// Puts <paramref name="text"/> in place of the selection (at the caret when nothing is selected) and
        /// moves the caret after it.
        /// </summary>
        public void Insert(string text)
        {
            var start = Math.Max(0, Math.Min(SelectionStart, Formula.Length));
            var length = Math.Max(0, Math.Min(SelectionLength, Formula.Length - start));
            Formula = Formula.Substring(0, start) + text + Formula.Substring(start + length);
            SelectionLength = 0;
            SelectionStart = start + text.Length;
        }
    }
}
