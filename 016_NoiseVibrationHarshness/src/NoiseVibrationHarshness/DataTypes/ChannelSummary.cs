namespace NoiseVibrationHarshness.DataTypes
{
    /// <summary>
    /// Contains Channel information
    /// </summary>
    public class ChannelSummary
    {
        /// <summary>
        /// Gets or sets channel name.
        /// </summary>
        public string ChannelInfo { get; set; }

        /// <summary>
        /// Gets or sets channel orientation.
        /// </summary>
        public string Orientation { get; set; }

        /// <summary>
        /// Gets or sets a value indicating whether to display orientation.
        /// </summary>
        public bool DisplayOrientation { get; set; }

        /// <summary>
        /// Gets or sets channel location.
        /// </summary>
        public string Location { get; set; }

        /// <summary>
        /// Gets or sets Channel notes.
        /// </summary>
        public string Notes { get; set; }
    }
}
