namespace BatteryTest.Batteries
{
    /// <summary>
    /// Class for compensating CCA reading to a reference temperature
    /// </summary>
    public static class BatteryCompensate
    {
        /// <summary>
        /// Function to compensate a CCA reading at a temperature to the reference temperature
        /// </summary>
        /// <param name="current"></param>
        /// <param name="batteryTemperature"></param>
        /// <returns></returns>
        public static double CompensateCca(double current, double batteryTemperature)
        {
            //In SAE paper no 500 amps readings they used linear relationship:
            return current / (0.0125 * batteryTemperature + 1.2225);
        }
    }
}
