using QuavoRix.CsvSupport.CsvReader;
using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyMaskImportValueParsingException : FrequencyMaskImportException
    {
        private readonly int columnIndex;
        private readonly int rowIndex;

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportValueParsingException"/>.
        /// </summary>
        /// <param name="message">Message that holds two argument inserts {0} and {1}.</param>
        /// <param name="csvValue"><see cref="CsvValue"/> located in the row and column specified in the <paramref name="message"/>.</param>
        public FrequencyMaskImportValueParsingException(string message, CsvValue csvValue)
            : base(string.Format(message, csvValue.RowIndex + 1, csvValue.ColumnIndex + 1))
        {
            this.rowIndex = csvValue.RowIndex;
            this.columnIndex = csvValue.ColumnIndex;
        }

        /// <summary>
        /// Column of the <see cref="CsvValue"/> that could not have been parsed.
        /// </summary>
        public int ColumnIndex => this.columnIndex;
        /// <summary>
        /// Row of the <see cref="CsvValue"/> that could not have been parsed.
        /// </summary>
        public int RowIndex => this.rowIndex;
    }
}
