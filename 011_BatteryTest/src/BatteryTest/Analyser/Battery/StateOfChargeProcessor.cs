/*
 * Estimates state of charge from the initial voltage step's value, the battery type and the
 * temperature. Run scales the voltage down by half the system voltage. It builds the type's
 * voltage-to-charge table shifted by a temperature offset, then interpolates a charge from that
 * table. It needs InitialVoltage to have run first and returns early while that step is in error.
 * The result is Fail with a bad-cell message, Warn with an over-charged message, or a graded
 * percentage.
 */
using System;
using BatteryTest.Batteries;
using BatteryTest.Interfaces;
using Velbebex.Common;
using BrivaVik.Ranges;

namespace BatteryTest.Analyser.Battery
{
    using Battery = BatteryTest.Batteries.Battery;

    public class StateOfChargeProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
    {
        public enum StateOfChargeState: int
        {
            Bad_Cell,
            OverCharged ,
            Ok
        }


        private bool _error;
        private double _value;
        private string _stringValue;
        private TestResult _result;


        public StateOfChargeProcessor()
        {
            Error = true;
        }



        public bool Error
        {
            get => _error;
            private set => _error = value;
        }


        public string Description => Properties.Resources.CaptionStateOfCharge;

        public double Value
        {
            get => _value;
            private set => _value = value;
        }

        public string StringValue 
        {
            get => _stringValue;
            private set => _stringValue = value;
        }

        public ResultSection Section => ResultSection.Battery;

        public TestResult Result
        {
            get => _result;
            private set => _result = value;
        }


        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.InitialVoltage.Error)
                return;

            var socTable = createTemeratureAjustedTable(analyzer.Args.BatteryType, analyzer.Args.CurrentTemperatureInDegreesCelsius);
            // Casting the enum gives 12 or 24. So 12.6 on a 12V system becomes 12.6 / 6 = 2.1, and
            // 25.2 on 24V becomes 25.2 / 12 = 2.1.
            var batteryVoltage = analyzer.InitialVoltage.Value / ((int)analyzer.Args.BatterySystemVoltage / 2);
            // Index 4 means the table needs at least five rows. Only High is used, and only for
            // the over-charge test at 1.1 times its value.
            RangeD voltageRange = new RangeD(socTable[0].Voltage, socTable[4].Voltage);

            // The charge is scaled by 100 and truncated, so 0.736 becomes 73.
            Value = (int)(createLinearSOCTable(socTable, batteryVoltage) * 100);
            // The bad-cell test runs before the over-charge test. Both replace the percentage
            // text, but Value has already been set.
            if (batteryVoltage < analyzer.Args.BatteryType.BadCell)
            {
                Result = TestResult.Fail;
                StringValue = Properties.Resources.MessageBadCell;
            }
            else if (batteryVoltage > voltageRange.High * 1.1)
            {
                Result = TestResult.Warn;
                StringValue = Properties.Resources.MessageOverCharged;
            }
            else
            {
                // Below 10 the result warns. The displayed percent is rounded down to a multiple
                // of ten, so 73 shows as 70 and 9 shows as 0.
                if (Value < 10)
                    Result = TestResult.Warn;
                else
                    Result = TestResult.Pass;

                StringValue = new EngineeringNumber(Convert.ToSingle((int)(Value / 10) * 10), 
                    new EngineeringUnit("%", "%", false)).ToString(1);
            }

            Error = false;
        }

        /// <summary>
        /// Piecewise-linear lookup over rows in ascending voltage order. Below the first row it
        /// returns the first charge, and above the last row it returns the last charge. For
        /// example, rows (2.0, 0.5) and (2.1, 0.75) with 2.06 give 0.5 + 0.06 / 0.1 × 0.25 = 0.65.
        /// </summary>
        private static double createLinearSOCTable(VoltageStateOfCharge[] table, double batteryVoltage)
        {
            if (batteryVoltage < table[0].Voltage)
                return table[0].StateOfCharge;

            for (int i = 1; i < table.Length; i++)
            {
                if (batteryVoltage == table[i].Voltage)
                    return table[i].StateOfCharge;

                if (batteryVoltage < table[i].Voltage)
                {
                    return table[i - 1].StateOfCharge + (batteryVoltage - table[i - 1].Voltage) /
                        (table[i].Voltage - table[i - 1].Voltage) * (table[i].StateOfCharge - table[i - 1].StateOfCharge);
                }
            }

            return table[table.Length - 1].StateOfCharge;
        }

        /// <summary>
        /// Clones the type's table and adds a voltage offset taken from Battery.TemperatureOffset.
        /// In that table, column 0 holds temperatures and column 1 holds offsets. The temperature
        /// is clamped to the first and last rows, then matched exactly or interpolated between
        /// neighbouring rows.
        /// </summary>
        private static VoltageStateOfCharge[] createTemeratureAjustedTable(Battery battery, double temperature)
        {
            var result = (VoltageStateOfCharge[])battery.StateOfChargeTable.Clone();
            double voltageOffset = 0; 

            // After clamping, the temperature either equals the first row or lies above it, so the
            // interpolation branch never reads row i - 1 with i = 0.
            if (temperature > Battery.TemperatureOffset[Battery.TemperatureOffset.GetUpperBound(0), 0])
            {
                temperature = Battery.TemperatureOffset[Battery.TemperatureOffset.GetUpperBound(0), 0];
            }

            if (temperature < Battery.TemperatureOffset[Battery.TemperatureOffset.GetLowerBound(0), 0])
            {
                temperature = Battery.TemperatureOffset[Battery.TemperatureOffset.GetLowerBound(0), 0];
            }

            for (int i = 0; i <= Battery.TemperatureOffset.GetUpperBound(0); i++)
            {
                if (temperature == Battery.TemperatureOffset[i, 0])
                {
                    voltageOffset = Battery.TemperatureOffset[i, 1];
                    break;
                }
                
                if (temperature < Battery.TemperatureOffset[i, 0])
                {
                    // For example, rows (0, 0.02) and (10, 0.01) at 4 degrees give 0.02 + (-0.01 /
                    // 10) × 4 = 0.016.
                    voltageOffset = Battery.TemperatureOffset[i - 1, 1] + 
                        (Battery.TemperatureOffset[i, 1] - Battery.TemperatureOffset[i - 1, 1]) /
                        (Battery.TemperatureOffset[i, 0] - Battery.TemperatureOffset[i - 1, 0]) *
                        (temperature - Battery.TemperatureOffset[i - 1, 0]);

                    break;
                }
                
            }

            // The loop starts at 1, so row 0 keeps its voltage. That row is both the lower clamp
            // in createLinearSOCTable and voltageRange.Low.
            for (int i = 1; i < result.Length; i++)
            {
                result[i].Voltage += voltageOffset;
            }

            return result;
        }
    }
}
