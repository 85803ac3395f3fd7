/*
 * Pairs an integer frequency with a unit, and both can be changed after construction. Equality
 * needs the same unit symbol and the same value after FrequencyUnitConverter.RpmToHz. As a result,
 * a value in one unit never equals its converted value in another unit. DeepClone copies the
 * number but reuses the same unit object.
 */
using System.Collections.Generic;
using BrivaVik.Units;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class FrequencyValue
    {
        private UnitBase frequencyUnits;
        private int frequency;

        public FrequencyValue( int frequency, UnitBase frequencyUnits)
        {
            Units = frequencyUnits;
            Frequency = frequency;
        }

        public UnitBase Units 
        { 
            get { return frequencyUnits; } 
            set { frequencyUnits = value; } 
        }

        public int Frequency
        {
            get { return frequency; }
            set { frequency = value; }
        }

        public override bool Equals(object obj)
        {
            if (ReferenceEquals(null, obj)) return false;
            if (ReferenceEquals(this, obj)) return true;
            if (obj.GetType() != GetType()) return false;
            var that = (FrequencyValue)obj;

            // Because that has the static type FrequencyValue, this call binds to the protected
            // Equals overload, which compares converted values.
            return that.Units.Symbol == Units.Symbol && Equals(that);
        }

        public FrequencyValue DeepClone()
        {
            return new FrequencyValue(Frequency, Units);
        }

        public override int GetHashCode()
        {
            // The hash mixes the unit object's hash with the frequency. Changing either property
            // after the object is stored in a hashed collection changes its hash.
            return ((unchecked(-958954947 * -1521134295) + EqualityComparer<UnitBase>.Default.GetHashCode(Units)) * -1521134295) + Frequency.GetHashCode();
        }

        protected bool Equals(FrequencyValue other)
        {
            return FrequencyUnitConverter.RpmToHz(Frequency, Units) == FrequencyUnitConverter.RpmToHz(other.Frequency, other.Units);
        }
    }
}
