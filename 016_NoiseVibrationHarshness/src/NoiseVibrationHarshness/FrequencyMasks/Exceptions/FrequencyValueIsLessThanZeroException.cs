using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyValueIsLessThanZeroException : FrequencyMaskImportException
    {
        private readonly int rowIndex;
        /// <summary>
        /// Initializes new instance of <see cref="FrequencyValueIsLessThanZeroException"/>.
        /// </summary>
        /// <param name="message">Message that holds one argument insert {0}.</param>
        /// <param name="rowIndex">Index of row that has frequency in the frequency column which is below 0 Hz.</param>
        public FrequencyValueIsLessThanZeroException(string message, int rowIndex)
            : base(string.Format(message, rowIndex + 1))
        {
            this.rowIndex = rowIndex;
        }
        /// <summary>
        /// Row which has invalid frequency.
        /// </summary>
        public int RowIndex => this.rowIndex;
    }
}
