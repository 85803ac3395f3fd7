using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    /// <summary>
    /// The frequency mask is missing header. Header line is the first line of the CSV and defines column titles. These are used to define what <see cref="Unit"/> is used in the particular column.
    /// **English** 
    /// The header line of CSV file is expected to be the first imported line. The header must contain a frequency column and a limit column.
    /// <example>
    /// Frequency,Limit
    /// 0.0,32
    /// 1.5,11
    /// 2.0,0
    /// </example>
    /// </summary>
    public class FrequencyMaskImportHeaderReadingException : FrequencyMaskImportException
    {
        /// <summary>
        /// Initializes new instance of <see cref="FrequencyMaskImportHeaderReadingException"/>.
        /// </summary>
        /// <param name="message">Info about exception.</param>
        public FrequencyMaskImportHeaderReadingException(string message) : base(message)
        {
        }
    }
}
