using System;
using System.Linq;

namespace BatteryTest.Batteries
{
    /// <summary>
    /// One point of a charge table, giving a per-cell voltage and the charge fraction it maps to,
    /// from 0 for empty to 1 for full.
    /// </summary>
    public struct VoltageStateOfCharge
    {
        public VoltageStateOfCharge(double voltage, double stateOfCharge)
        {
            Voltage = voltage;
            StateOfCharge = stateOfCharge;
        }
        public double StateOfCharge;
        public double Voltage;
    }

    public class Battery
    {
        /// <summary>
        /// Each row is {temperature in deg C, volt offset}, with 0 at the 26.7 reference row. The
        /// array itself is returned, so a write changes it for all batteries.
        /// </summary>
        public static double[,] TemperatureOffset { get { return _temperatureOffset; } }

        public double BadCell
        {
            get { return _badCell; }
            set{_badCell = value;}
        }

        public VoltageStateOfCharge[] StateOfChargeTable
        {
            get { return _stateOfChargeTable; }
            set { _stateOfChargeTable = value; }
        }

        public Battery(string name)
        {
            _name = name;
        }

        public override string ToString()
        {
            return _name;
        }

        public override bool Equals(object input)
        {
            var batteryInstance = input as Battery;
            if (batteryInstance == null)
                return false;
            // Names are compared ignoring case, so "Lead Acid" and "lead acid" are equal. A
            // battery created with a null name throws here.
            return _name.Equals(batteryInstance._name, StringComparison.InvariantCultureIgnoreCase);
        }

        public override int GetHashCode()
        {
            return (_name.GetHashCode());
        }
        #region Private implementations

        private readonly string _name;

        private double _badCell;

        /// <summary>
        /// The presets list their points in rising voltage order, from 0 up to 1.
        /// </summary>
        private VoltageStateOfCharge[] _stateOfChargeTable;

        //Representation of the temperature offset from a reference temp in deg C vs. Volt at reference temp.
        //This table is based on a regression line from the acid batteries.
        //If number are outside of the range linear interpolation is used from the last two points
        //Reference temp is 26.7 deg C
        //This offset is for 12V
        private static readonly double[,] _temperatureOffset = 
                    {
                        {-17.8, -0.134},
                        {-12.2, -0.108},
                        {-6.7, -0.084},
                        {-1.1, -0.062},
                        {4.4, -0.044},
                        {10, -0.028},
                        {15.6, -0.016},
                        {21.1, -0.007},
                        {26.7, 0},
                        {32.2, 0.005},
                        {37.8, 0.008},
                        {43.3, 0.011},
                        {48.9, 0.013}
                    };

        #endregion
    }
}
