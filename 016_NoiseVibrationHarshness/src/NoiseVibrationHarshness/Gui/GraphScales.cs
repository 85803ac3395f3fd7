/*
 * Picks fixed graph scale values by signal unit: Y-axis thresholds for signal-history and
 * time-domain graphs, and a lower bound for FFT graphs.
 */
using BrivaVik.Units;
using Velbebex.Automotive.DSP;
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui
{
    public static class GraphScales
    {
        private const double _defaultAccelerationYAxisThreshold = 5.0;
        private const double _defaultOtherYAxisThreshold = 0.5;
        private const double _defaultMicYAxisThreshold = 1.0;

        /// <summary>
        /// Pressure gives 1.0, SI acceleration 5.0, and any other unit 0.5.
        /// </summary>
        public static double GetYAxisThresholdValueForSignalHistory(UnitBase units)
        {
            if (units == StaticUnits.Pressure)
            {
                return 1.0;
            }
            else if (units == SiAccelerationBase.Instance)
            {
                return _defaultAccelerationYAxisThreshold;
            }
            return _defaultOtherYAxisThreshold;
        }

        /// <summary>
        /// A microphone channel gets 1.0 whatever gScale is; otherwise only Ms2 gets 5.0 and every
        /// other acceleration unit 0.5.
        /// </summary>
        public static double GetYAxisThresholdValueForTimeDomainGraphs(bool isMic, NoiseVibrationHarshness.AnalyserUnit.AccelerationUnitType gScale)
        {
            if (isMic) return _defaultMicYAxisThreshold;
            if (gScale.Equals(AccelerationUnitType.Ms2)) return _defaultAccelerationYAxisThreshold;
            return _defaultOtherYAxisThreshold;
        }

        /// <summary>
        /// SI acceleration gets 1e-5, any other unit 1e-6.
        /// </summary>
        public static double GetFftGraphLowThreshold(UnitBase units)
        {
            if (units == SiAccelerationBase.Instance) return 0.00001;
            return 0.000001;
        }
    }
}
