/*
 * Pairs a SensorSetup value with its display text and gives the item value equality over both
 * fields, with a hash code that combines the same two fields.
 */
using System.Collections.Generic;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
    public class SensorSetupItem
    {
        public SensorSetupItem(SensorSetup sensorSetup, string text)
        {
            this.SensorSetup = sensorSetup;
            this.Text = text;
        }

        public SensorSetup SensorSetup { get; set; }
        public string Text { get; set; }

        public override bool Equals(object obj)
        {
            var item = obj as SensorSetupItem;
            return item != null && item.SensorSetup == SensorSetup && item.Text == this.Text;
        }

        /// <summary>
        /// Both properties are settable, so changing one after the item is stored in a hashed
        /// collection breaks lookups.
        /// </summary>
        public override int GetHashCode()
        {
            var hashCode = 246737610;
            hashCode = (hashCode * -1521134295) + SensorSetup.GetHashCode();
            hashCode = (hashCode * -1521134295) + EqualityComparer<string>.Default.GetHashCode(this.Text);
            return hashCode;
        }
    }
}
