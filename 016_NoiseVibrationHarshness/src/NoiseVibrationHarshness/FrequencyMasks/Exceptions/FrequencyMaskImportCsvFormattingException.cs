using QuavoRix.CsvSupport.CsvReader;
using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyMaskImportCsvFormattingException : FrequencyMaskImportException
    {
        private DataErrorCsvValue csvErrorInformation;
        private int rowIndex;

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportCsvFormattingException"/>.
        /// </summary>
        /// <param name="message">Message that holds one argument insert {0}.</param>
        /// <param name="reader">Reader in whose buffer invalid data have been located at <see cref="DataErrorCsvValue.RowIndex"/>.</param>
        public FrequencyMaskImportCsvFormattingException(string message, CsvReader reader)
            : base(string.Format(message, reader.LastError!.RowIndex + 1))
        {
            this.CsvErrorInformation = reader.LastError!;
            // Stored 0-based, while the message shows it plus one.
            RowIndex = reader.LastError.RowIndex;
        }

        /// <summary>
        /// Information about the wrongly imported masl data in CSV file. You can refer to CSV value of the erroneous data.
        /// </summary>
        /// <example>
        /// You can retrieve <see cref="DataErrorCsvValue"/> by <see cref="DataErrorCsvValue.OriginalValue"/> the wrong data by <see cref="DataErrorCsvValue.OriginalValueString"/>, 
        /// the position of wrong data by <see cref="CsvValue.RowIndex"/>.<see cref="CsvValue.ColumnIndex"/>, 
        /// the size of the buffer and data error that has happened by <see cref="DataErrorCsvValue.ErrorCode"/>.
        /// </example>
        public DataErrorCsvValue CsvErrorInformation { get => this.csvErrorInformation; set => this.csvErrorInformation = value; }
        /// <inheritdoc cref="CsvErrorInformation"/>
        public int RowIndex { get => this.rowIndex; set => this.rowIndex = value; }
    }
}
