namespace QuavoRix.CsvSupport.CsvReader
{
    public enum CsvDataError
    {
        /// <summary>
        /// Text follows a closing quote before the next separator or line end, e.g. "12"3.
        /// </summary>
        CharactersAfterClosingQuote,
        /// <summary>
        /// A quoted value is still open at the end of the stream.
        /// </summary>
        UnterminatedQuotedValue,
    }
}
