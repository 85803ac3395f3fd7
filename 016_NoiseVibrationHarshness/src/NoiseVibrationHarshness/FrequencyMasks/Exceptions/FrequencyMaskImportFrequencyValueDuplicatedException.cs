using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    public class FrequencyMaskImportFrequencyValueDuplicatedException : FrequencyMaskImportException
    {
        private readonly int frequencyColumnIndex;

        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportFrequencyValueDuplicatedException"/>.
        /// </summary>
        /// <param name="message">Message that holds one argument insert {0}.</param>
        /// <param name="frequencyColumnIndex">Index of frequency column that holds the duplicated frequency value.</param>
        public FrequencyMaskImportFrequencyValueDuplicatedException(string message, int frequencyColumnIndex)
            : base(string.Format(message, frequencyColumnIndex + 1))
        {
            this.frequencyColumnIndex = frequencyColumnIndex;
        }

        /// <summary>
        /// Index of column where have been located the duplicated frequency value.
        /// </summary>
        public int FrequencyColumnIndex => this.frequencyColumnIndex;
    }
}
