namespace NoiseVibrationHarshness.FrequencyMasks.Exceptions
{
    /// <summary>
    /// The frequency mask must have at least two rows. In these two rows there must be completely filled mask points.
    /// **English**
    /// The frequency mask does not have at least two completely filled value rows. Within these rows you must specify values in both columns.
    /// </summary>
    public class MaskMustHaveAtLeastTwoMaskPointsException : FrequencyMaskImportException
    {
        /// <summary>
        /// Initializes new instance of <see cref="MaskMustHaveAtLeastTwoMaskPointsException"/>.
        /// </summary>
        /// <param name="message">Info about exception.</param>
        public MaskMustHaveAtLeastTwoMaskPointsException(string message) : base(message)
        {
        }
    }
}
