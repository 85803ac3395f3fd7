/*
 * Holds one sensor's amplitude for a vibration, together with the unit that VibrationRow uses to
 * format the value and choose its column.
 */
using BrivaVik.Units;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels
{
    public class SensorValueRow
    {
        public SensorValueRow(string name, double amplitude, UnitBase unit)
        {
            Name = name;
            Amplitude = amplitude;
            Unit = unit;
        }

        public string Name { get; set; }
        public double Amplitude { get; set; }

        public UnitBase Unit { get; set; }
    }
}
