using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.MathsChannels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections
{
    /// <summary>
    /// The formula editor's buttons, by section: the input channels, the operators, and the functions and
    /// constants a formula can use. A row shorter than its section's longest ends in empty places (null), so that
    /// the section's buttons stand in columns.
    /// </summary>
    public sealed partial class InsertFormulaItemSectionsViewModel : ViewModelBase
    {
        internal InsertFormulaItemSectionsViewModel(MathsFormulaEntryViewModel entry)
        {
            InsertSectionViewModel Section(string title, params string[][] rows) =>
                new InsertSectionViewModel(title, rows.Select(row => (IReadOnlyList<InsertableItemViewModel>)row.Select(text => new InsertableItemViewModel(entry, text))
                    .Concat(Enumerable.Repeat<InsertableItemViewModel>(null, rows.Max(longest => longest.Length) - row.Length)).ToList()).ToList());

            Sections = new[]
            {
                Section("MathsChannels_Section_Channels", MathsChannel.InputChannels.ToArray()),
                Section("MathsChannels_Section_Operators", new[] { "+", "-", "*", "/" }, new[] { "^", "(", ")" }),
                Section("MathsChannels_Section_Functions", new[] { "sqrt(", "abs(", "exp(", "log(", "log10(" }, new[] { "sin(", "cos(", "tan(", "PI" })
            };
        }

        public IReadOnlyList<InsertSectionViewModel> Sections { get; }
    }
}
