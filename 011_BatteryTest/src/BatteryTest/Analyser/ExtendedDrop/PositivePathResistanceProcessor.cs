/*
 * Computes the resistance of the positive cable while cranking. Run forms the positive-path
 * voltage drop, battery voltage minus the starter motor's positive-terminal voltage, and divides
 * it by the low-pass cranking current, sample by sample. The resulting signal is averaged from 5
 * ms to 15 ms after cranking starts. The ExtraVoltages signals and the cranking start time are
 * read directly, and Error is cleared once the average is computed.
 */
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;
using Convert = System.Convert;
using static Velbebex.Common.EngineeringUnit;
using EngineeringNumber = Velbebex.Common.EngineeringNumber;

namespace BatteryTest.Analyser.ExtendedDrop
{
    public class PositivePathResistanceProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public PositivePathResistanceProcessor()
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
            get { return Resources.StartTestResistancePosPath.Trim(); }
        }

        public ResultSection Section
        {
            get { return ResultSection.ExtendedDrop; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), Ohms).ToString(2); }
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
            // terminal.
            SignalF positivePathDrop = analyzer.ExtraVoltages.BatteryVoltageDuringCrankingLP -
                        analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking;
            // Holds ohms, drop over current per sample. For example, a 0.5 V drop at 250 A is 2
            // mΩ.
            SignalF batteryCurrentDuringCranking = positivePathDrop / analyzer.ExtraVoltages.BatteryCurrentDuringCrankingLP;
            // Averaged over the same 10 ms window, starting 5 ms after cranking begins, that the
            // ground-path step uses.
            Value = SignalF.Average(batteryCurrentDuringCranking, analyzer.CrankingTimes.Start.Value + 0.005,
                analyzer.CrankingTimes.Start.Value + 0.015);
            Error = false;
        }

        #endregion
    }
}
