using BrivaVik.Units;
using NoiseVibrationHarshness.AnalyserUnit;

namespace NoiseVibrationHarshness.Gui.Diagram
{
    /// <summary>
    /// One vibration result of a sensor, with the unit of the report context it came from.
    /// </summary>
    internal class SensorVibration
    {
        public SensorVibration(UnitBase unit, VibrationResultSet vibrationResultSet)
        {
            Unit = unit;
            VibrationResultSet = vibrationResultSet;
        }

        public UnitBase Unit { get; }

        public VibrationResultSet VibrationResultSet { get; }
    }
}
