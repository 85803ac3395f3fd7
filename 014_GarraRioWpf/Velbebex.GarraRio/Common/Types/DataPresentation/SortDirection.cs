namespace Velbebex.Common.Types.DataPresentation
{
    /// <summary>
    /// The order a table's column is sorted in.
    /// </summary>
    public enum SortDirection
    {
        Ascending,
        Descending,
    }
}
