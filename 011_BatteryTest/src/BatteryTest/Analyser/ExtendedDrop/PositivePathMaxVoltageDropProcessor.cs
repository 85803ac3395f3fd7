/*
 * Finds the largest voltage drop along the positive cable while cranking. Run subtracts the
 * starter motor's positive-terminal voltage from the low-pass battery voltage, sample by sample,
 * and takes the highest value of the resulting signal. There is no time window, so the whole span
 * of the signals counts. Run reads the ExtraVoltages signals without checking them and clears
 * Error once the maximum is taken.
 */
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Units;
using BrivaVik.Signals;
using BrivaVik.Ranges;
using Convert = System.Convert;
using static Velbebex.Common.EngineeringUnit;
using EngineeringNumber = Velbebex.Common.EngineeringNumber;

namespace BatteryTest.Analyser.ExtendedDrop
{
    /// <summary>
    /// The maximum voltage drop across the positive path
    /// </summary>
    public class PositivePathMaxVoltageDropProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        /// <summary>
        /// Like the other steps, Error starts as true and is cleared only when Run completes.
        /// </summary>
        public PositivePathMaxVoltageDropProcessor()
        {
            Error = true;
        }

        #endregion

        #region Properties

        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        public string Description
        {
            get { return Resources.StartTestVDropPosPath.Trim(); }
        }

        public ResultSection Section
        {
            get { return ResultSection.ExtendedDrop; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), Volts).ToString(2); }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // The drop per sample is battery voltage minus the voltage at the starter's positive
            // terminal. For example, 10.2 V against 9.6 V is 0.6 V.
            SignalF starterMotorDrop = analyzer.ExtraVoltages.BatteryVoltageDuringCrankingLP -
                                       analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking;
            // RangeY.High is the largest drop over the whole signal, not within a cranking window.
            Value = starterMotorDrop.RangeY.High;
            Error = false;
        }

        #endregion
    }
}
