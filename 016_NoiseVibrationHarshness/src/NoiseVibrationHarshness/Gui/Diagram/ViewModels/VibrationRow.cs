/*
 * Builds one display row for a vibration: each amplitude is formatted with its unit, acceleration
 * fills the accelerometer column and sound pressure fills the microphone column.
 */
using System.Collections.Generic;
using MelnoZa.Common;
using Velbebex.Automotive.DSP;

namespace NoiseVibrationHarshness.Gui.Diagram.ViewModels
{
    public class VibrationRow
    {
        internal VibrationRow(string vibrationName, IEnumerable<SensorValueRow> sensorValueRows)
        {
            VibrationName = vibrationName;
            // When two readings share a kind, the later one overwrites the earlier; a column with
            // no reading stays null.
            foreach (var r in sensorValueRows)
            {
                var unit = r.Unit;
                var amp = NumericFormatter.FormatValue(unit.Create(r.Amplitude));
                if (unit.IsAcceleration())
                {
                    AccelerometerDisplayValue = amp;
                }

                if (unit.IsSoundPressure())
                {
                    MicrophoneDisplayValue = amp;
                }
            }
        }

        public string VibrationName { get; }
        public string AccelerometerDisplayValue { get; }
        public string MicrophoneDisplayValue { get; }
    }
}
