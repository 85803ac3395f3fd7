/*
 * Computes the ground-path resistance while cranking. The ground-path voltage signal is divided,
 * sample by sample, by the low-pass cranking current, and the ratio is averaged from 5 ms to 15 ms
 * after cranking starts. Run reads the ExtraVoltages signals and the cranking start time directly,
 * so they must be present before it is called. It clears Error once the average is computed.
 */
using Convert = System.Convert;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;
using EngineeringNumber = Velbebex.Common.EngineeringNumber;
using static Velbebex.Common.EngineeringUnit;


namespace BatteryTest.Analyser.ExtendedDrop
{
    public class GroundPathResistanceProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public GroundPathResistanceProcessor()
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
            get { return Resources.StartTestResistanceGndPath.Trim(); }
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

        public void Run(BatteryTestAnalyser analyser)
        {
            // The signal holds ohms, volts over amps per sample. For example, 0.1 V at 250 A is
            // 0.4 mΩ.
            SignalF batteryCurrentDuringCranking =
                analyser.ExtraVoltages.GroundPathVoltage / analyser.ExtraVoltages.BatteryCurrentDuringCrankingLP;
            // A 10 ms window beginning 5 ms after the start of cranking.
            Value = SignalF.Average(batteryCurrentDuringCranking, analyser.CrankingTimes.Start.Value + 0.005,
                analyser.CrankingTimes.Start.Value + 0.015);
            Error = false;
        }

        #endregion
    }
}
