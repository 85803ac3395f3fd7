namespace BatteryTest.Batteries
{
    /// <summary>
    /// Class describing a battery rating unit: SAE, EN, DIN etc..
    /// </summary>
    public class BatteryRatingUnits
    {
        /// <summary>
        /// Name of the rating unit
        /// </summary>
        public string Name { get; set; }
        /// <summary>
        /// The minimum cell voltage for which the rating is specified
        /// </summary>
        public double MinimumVoltage { get; set; }
        /// <summary>
        /// The legacy number that was/is to be used when loading and saving battery tester settings
        /// </summary>
        public int LegacyNumber { get; set; }

        /// <summary>
        /// Returns Name so list controls show the unit name. It is null if Name was never set.
        /// </summary>
        public override string ToString()
        {
            return Name;
        }
    }
}
