/*
 * Estimates the battery's internal resistance from the voltage sag during cranking and grades it
 * pass, warn or fail. Run divides the drop from the initial voltage by the low-pass battery
 * current, sample by sample, to get a resistance signal. It keeps that signal's lowest value in
 * the first 0.2 s after cranking starts, and halves it for a 24 V system. It needs the
 * initial-voltage result, both low-pass signals and the cranking start time; if any is missing,
 * Run returns and Error stays true.
 */
using System;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Battery
{
    public class BatteryResistanceProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
    {
        #region Private Fields

        private TestResult _testResult;
        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public BatteryResistanceProcessor()
        {
            Error = true;
        }

        #endregion

        #region Properties

        public TestResult Result
        {
            get { return _testResult; }
            private set { _testResult = value; }
        }

        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        public string Description
        {
            get { return Resources.CaptionInternalResistance; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Ohms).ToString(2); }
        }

        public ResultSection Section
        {
            get { return ResultSection.Battery; }
        }

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.InitialVoltage.Error || analyzer.Signals.BatteryVoltageLP == null ||
                analyzer.Signals.BatteryCurrentLP == null || analyzer.CrankingTimes.Start == null)
            {
                return;
            }

            // Ohm's law per sample, (V_initial − V(t)) / I(t). For example, 12.6 V at rest and
            // 10.6 V while drawing 200 A gives 0.01 Ω.
            SignalF signal = (analyzer.InitialVoltage.Value - analyzer.Signals.BatteryVoltageLP)/
                             analyzer.Signals.BatteryCurrentLP;
            // Only the minimum within the 0.2 s window after cranking starts is kept.
            Value = SignalF.Range(signal, analyzer.CrankingTimes.Start.Value,
                analyzer.CrankingTimes.Start.Value + 0.2).Low;

            // Halving lets a 24 V system be graded against the same fixed thresholds below as any
            // other system voltage.
            if (analyzer.Args.BatterySystemVoltage == SystemVoltage.Volts24) Value /= 2.0;

            // Pass needs strictly between 1 mΩ and 20 mΩ, and fail is under 0.5 mΩ or over 60 mΩ.
            // The bands between, including exactly 1 mΩ and 20 mΩ, warn. For example, 0.01 Ω
            // passes, 0.03 Ω warns and 0.07 Ω fails.
            if (Value > 1.0 / 1000.0 && Value < 1.0 / 50.0)
            {
                Result = TestResult.Pass;
            }
            else if (Value < 1.0 / 2000.0 || Value > 0.06)
            {
                Result = TestResult.Fail;
            }
            else
            {
                Result = TestResult.Warn;
            }

            Error = false;
        }

        #endregion
    }
}
