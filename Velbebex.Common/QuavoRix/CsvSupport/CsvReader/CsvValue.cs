namespace QuavoRix.CsvSupport.CsvReader
{
    /// <summary>
    /// One value of a CSV file with its zero-based position (RowIndex is the line's index in the
    /// file, header included).
    /// </summary>
    public class CsvValue
    {
        public CsvValue(string text, int rowIndex, int columnIndex)
        {
            Text = text;
            RowIndex = rowIndex;
            ColumnIndex = columnIndex;
        }

        public string Text { get; }

        public int RowIndex { get; }

        public int ColumnIndex { get; }
    }
}
