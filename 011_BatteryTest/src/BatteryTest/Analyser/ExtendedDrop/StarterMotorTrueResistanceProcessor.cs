/*
 * Computes the starter motor's own resistance while cranking. Run subtracts the ground-path
 * voltage from the positive-terminal voltage to get the voltage across the motor, then divides it
 * by the low-pass cranking current, sample by sample. It keeps the lowest value within 0.2 s of
 * the start of cranking. The inputs are read directly, and Error is cleared once the value is
 * found.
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
    public class StarterMotorTrueResistanceProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public StarterMotorTrueResistanceProcessor()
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
            get { return Resources.StartTestResistanceStarterMotor.Trim(); }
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
            // Starter motor voltage when ground path = 0
            SignalF sb = analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking -
                         analyzer.ExtraVoltages.GroundPathVoltage;

            // Holds ohms per sample. For example, 9.3 V across the motor at 250 A gives 37.2 mΩ.
            SignalF starterMotorResistanceDuringCranking = sb / analyzer.ExtraVoltages.BatteryCurrentDuringCrankingLP;
            // The minimum over the 0.2 s after cranking starts, the same window the battery
            // resistance step uses.
            Value = SignalF.Range(starterMotorResistanceDuringCranking, analyzer.CrankingTimes.Start.Value,
                analyzer.CrankingTimes.Start.Value + 0.2).Low;
            Error = false;
        }

        #endregion
    }
}
