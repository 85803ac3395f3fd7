namespace NoiseVibrationHarshness.DataTypes
{
    /// <summary>
    /// The TyreCorrection class.
    /// </summary>
    public class TyreCorrection
    {
        /// <summary>
        /// Gets or sets the size of the tyre.
        /// </summary>
        public string TyreSize { get; set; }

        /// <summary>
        /// Gets or sets the value.
        /// </summary>
        public double Value { get; set; }
    }
}
