using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyColumnSpecifiesInappropriateUnitsException : FrequencyMaskImportException
    {
        private readonly int frequencyColumnIndex;
        /// <summary>
        /// Initializes new instance of <see cref="FrequencyColumnSpecifiesInappropriateUnitsException"/>.
        /// </summary>
        /// <param name="message">Message that holds one argument insert {0}.</param>
        /// <param name="frequencyColumnIndex">Index of frequency column.</param>
        public FrequencyColumnSpecifiesInappropriateUnitsException(string message, int frequencyColumnIndex)
            : base(string.Format(message, frequencyColumnIndex + 1))
        {
            this.frequencyColumnIndex = frequencyColumnIndex;
        }
        /// <summary>
        /// Index of column where frequency units have been specified incorrectly.
        /// </summary>
        public int FrequencyColumnIndex => this.frequencyColumnIndex;
    }
}
