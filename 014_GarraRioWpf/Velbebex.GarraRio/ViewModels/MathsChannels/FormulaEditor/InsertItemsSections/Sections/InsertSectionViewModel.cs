using System.Collections.Generic;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.InsertableItems;

namespace Velbebex.ViewModels.MathsChannels.FormulaEditor.InsertItemsSections.Sections
{
    /// <summary>
    /// A section of the formula editor's buttons (channels, operators, functions), in rows.
    /// </summary>
    public sealed partial class InsertSectionViewModel : ViewModelBase
    {
        internal InsertSectionViewModel(string titleResourceId, IReadOnlyList<IReadOnlyList<InsertableItemViewModel>> rows)
        {
            TitleResourceId = titleResourceId;
            Rows = rows;
        }

        public string TitleResourceId { get; }

        public IReadOnlyList<IReadOnlyList<InsertableItemViewModel>> Rows { get; }

        /// <summary>The largest count of buttons in a row, the section's grid columns.</summary>
        public int Columns => Rows.Max(row => row.Count);
    }
}
