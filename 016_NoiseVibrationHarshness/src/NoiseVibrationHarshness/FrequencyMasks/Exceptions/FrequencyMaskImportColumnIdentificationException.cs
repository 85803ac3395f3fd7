using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    /// <summary>
    /// Columns of frequency and limit data has not been successfully identified. Head row must contain columns with word Frequency and Limit.
    /// **English**
    /// The frequency mask columns has not been identified correctly. Make sure the head line of imported CSV file has word arguments 'Frequency' and 'Limit'.
    /// </summary>
    public class FrequencyMaskImportColumnIdentificationException : FrequencyMaskImportException
    {
        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportColumnIdentificationException"/>.
        /// </summary>
        /// <param name="message">Info about exception.</param>
        public FrequencyMaskImportColumnIdentificationException(string message) : base(message)
        {
        }
    }
}
