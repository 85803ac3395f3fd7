using System;
using System.Collections;

namespace Velbebex.Services.AutoCompleteListBox
{
    /// <summary>
    /// Who an entry of an auto-complete list comes from: the program's own list, or the user, who
    /// typed it in.
    /// </summary>
    public enum OwnerOfData
    {
        Application,
        User,
    }

    /// <summary>
    /// One entry of an auto-complete list box; its text is <see cref="Name"/>, which is also what
    /// the list filters and sorts by.
    /// </summary>
    public sealed class AutoCompleteListBoxListItem
    {
        public string Name { get; set; }

        public OwnerOfData DataOwner { get; set; }

        /// <inheritdoc />
        public override string ToString() => Name ?? string.Empty;
    }

    /// <summary>
    /// Orders the entries of a filtered list: with sorting on, the entries that start with the
    /// typed <see cref="Filter"/> come first, each group alphabetically (ignoring case); with
    /// sorting off the list keeps its own order.
    /// </summary>
    public sealed class AutoCompleteListBoxComparer : IComparer
    {
        public bool SortingEnabled { get; set; } = true;

        /// <summary>
        /// The text typed so far.
        /// </summary>
        public string Filter { get; set; } = string.Empty;

        /// <inheritdoc />
        public int Compare(object x, object y)
        {
            if (!SortingEnabled)
            {
                return 0;
            }

            string a = x?.ToString() ?? string.Empty;
            string b = y?.ToString() ?? string.Empty;
            string filter = Filter ?? string.Empty;
            bool aStarts = a.StartsWith(filter, StringComparison.OrdinalIgnoreCase);
            bool bStarts = b.StartsWith(filter, StringComparison.OrdinalIgnoreCase);
            if (aStarts != bStarts)
            {
                return aStarts ? -1 : 1;
            }

            return string.Compare(a, b, StringComparison.CurrentCultureIgnoreCase);
        }
    }
}
