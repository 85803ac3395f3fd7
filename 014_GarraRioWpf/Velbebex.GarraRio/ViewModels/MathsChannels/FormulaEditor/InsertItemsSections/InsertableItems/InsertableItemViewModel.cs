using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems
{
    /// <summary>
    /// A button of the formula editor: a channel, an operator, a function or a constant that it inserts into the
    /// formula.
    /// </summary>
    public sealed partial class InsertableItemViewModel : ViewModelBase
    {
        internal InsertableItemViewModel(MathsFormulaEntryViewModel entry, string text)
        {
            Text = text;
            InsertCommand = new RelayCommand(() => entry.Insert(text));
        }

        /// <summary>What the item inserts.</summary>
        public string Text { get; }

        /// <summary>
        /// The key of the button's text among the program's strings: the inserted text itself, which the
        /// localizer gives back as it is.
        /// </summary>
        public string DisplayedTextResourceId => Text;

        public ICommand InsertCommand { get; }
    }
}
