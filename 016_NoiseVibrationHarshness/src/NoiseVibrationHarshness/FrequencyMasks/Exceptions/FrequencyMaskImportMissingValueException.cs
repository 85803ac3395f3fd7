using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyMaskImportMissingValueException : FrequencyMaskImportException
    {
        private readonly int rowIndex;
        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportMissingValueException"/>.
        /// </summary>
        /// <param name="message">Message that holds one argument insert {0}.</param>
        /// <param name="rowIndex">Index of row that does not have the same amount of value columns as row header.</param>
        public FrequencyMaskImportMissingValueException(string message, int rowIndex)
            : base(string.Format(message, rowIndex + 1))
        {
            this.rowIndex = rowIndex;
        }
        /// <summary>
        /// Row that does not have same amount of value columns as row header has.
        /// </summary>
        public int RowIndex => this.rowIndex;
    }
}
