using System.Windows.Data;
using NorleFen.Table;

namespace GarraRio.Wpf.Controls.Table
{
    /// <summary>
    /// Gives a table cell's text from the row index and the column index (the converter parameter) of the
    /// rows it was last given.
    /// </summary>
    internal interface ILookupConverter : IMultiValueConverter
    {
        void SetSourceArray(ITableRow[] rows);
    }
}
