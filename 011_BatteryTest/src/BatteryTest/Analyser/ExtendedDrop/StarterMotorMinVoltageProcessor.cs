/*
 * Finds the lowest voltage across the starter motor while cranking. Run subtracts the ground-path
 * voltage from the starter's positive-terminal voltage, sample by sample, and takes the minimum of
 * the result over the whole signal. The ExtraVoltages signals are read directly, and Error is
 * cleared once the minimum is found.
 */
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Units;
using BrivaVik.Signals;
using Convert = System.Convert;
using System;
using EngineeringNumber = Velbebex.Common.EngineeringNumber;
using static Velbebex.Common.EngineeringUnit;


namespace BatteryTest.Analyser.ExtendedDrop
{
    public class StarterMotorMinVoltageProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public StarterMotorMinVoltageProcessor()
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
            get { return Resources.StartTestMinVoltStarterMotor.Trim(); }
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
            // Starter motor voltage when ground path = 0
            SignalF starterMotorVoltage = analyzer.ExtraVoltages.StarterMotorPositiveDuringCranking -
                                          analyzer.ExtraVoltages.GroundPathVoltage;
            // RangeY.Low is the lowest value over the whole signal. For example, 9.6 V at the
            // positive terminal with 0.3 V on the ground path gives 9.3 V.
            Value = starterMotorVoltage.RangeY.Low;
            Error = false;
        }

        #endregion
    }
}
