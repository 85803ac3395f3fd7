namespace NoiseVibrationHarshness.DataTypes
{
    using System.Collections.Generic;
    using System.IO;
    using System.Linq;
    using System.Xml;
    using System.Xml.Serialization;
    using Velbebex.Common;

    /// <summary>
    /// The Tire Correction Factors Lookup class.
    /// </summary>
    public class TireCorrectionFactorsLookup
    {
        private readonly double coastDownWeighting;
        private readonly IList<TyreCorrection> tireCorrections = new List<TyreCorrection>();

        /// <summary>
        /// Initializes a new instance of the <see cref="TireCorrectionFactorsLookup"/> class.
        /// </summary>
        /// <param name="defaultTireCorrectionFactor">The tire weighting.</param>
        public TireCorrectionFactorsLookup(double defaultTireCorrectionFactor)
        {
            this.IsEnabled = false;
            this.coastDownWeighting = defaultTireCorrectionFactor;
            try
            {
                // When the embedded table is missing, IsEnabled stays false and every lookup
                // returns the default factor.
                using (Stream stream = AppResources.GetResourceStream("TyreCorrectionFactors", true))
                {
                    if (stream != null)
                    {
                        using (XmlReader xmlReader = XmlReader.Create(stream))
                        {
                            XmlSerializer serialiser =
                                new XmlSerializer(typeof(List<TyreCorrection>));
                            // If the root element is not a TyreCorrection list, the cast gives
                            // null and IsEnabled is still set to true, so later lookups will fail.
                            this.tireCorrections = serialiser.Deserialize(xmlReader) as List<TyreCorrection>;
                            this.IsEnabled = true;
                        }
                    }
                }
            }
            catch (System.ArgumentException)
            {
                // Do nothing will fall back to default tire weighting.
            }
        }

        /// <summary>
        /// Gets a value indicating whether is enabled.
        /// </summary>
        public bool IsEnabled { get; private set; }

        private IList<TyreCorrection> TireCorrections
        {
            get
            {
                return this.tireCorrections;
            }
        }

        /// <summary>
        /// Gets the tire correction value.
        /// </summary>
        /// <param name="tireSize">Size of the tire.</param>
        /// <returns>Value of correction if in lookup, else the default weighting.</returns>
        public double GetTireCorrectionValue(string tireSize)
        {
            // The match is exact and case-sensitive. If sizes repeat, the first entry wins; an
            // unknown size falls back to the default.
            TyreCorrection foundTireCorrection =
                this.TireCorrections.FirstOrDefault(pair => pair.TyreSize == tireSize);
            if (foundTireCorrection != null)
            {
                return foundTireCorrection.Value;
            }

            return this.coastDownWeighting;
        }
    }
}
