namespace QuavoRix.CsvSupport.CsvReader
{
    /// <summary>
    /// The value at which the reader met badly formed data, and what was wrong.
    /// </summary>
    public class DataErrorCsvValue : CsvValue
    {
        public DataErrorCsvValue(string text, int rowIndex, int columnIndex, CsvDataError errorCode)
            : base(text, rowIndex, columnIndex)
        {
            ErrorCode = errorCode;
        }

        public CsvDataError ErrorCode { get; }
    }
}
