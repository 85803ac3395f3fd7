/*
 * Measures the voltage ripple while charging, over up to one second from the FullyCharging
 * crossing, and grades it pass, warn or fail. The window is cut into 10 ms slices, and the
 * peak-to-peak span of the raw battery voltage is found in each. The mean of those spans becomes
 * Value. Run leaves Error true when the crossing or either voltage signal is missing, or when the
 * window is too short to hold one slice.
 */
using System;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Charging
{
    public class ChargingRippleProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep
    {
        #region Private Fields

        private TestResult _testResult;
        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public ChargingRippleProcessor()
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
            get { return Resources.CaptionRipple; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(0); }
        }

        public ResultSection Section
        {
            get { return ResultSection.Charging; }
        }

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.CrossingPoints.FullyCharging == null || analyzer.Signals.BatteryVoltage == null ||
                analyzer.Signals.BatteryVoltageLP == null)
            {
                return;
            }

            // The window starts at the crossing and ends one second later or at the end of the
            // shorter voltage signal, whichever comes first.
            RangeD chargingWindow = new RangeD(analyzer.CrossingPoints.FullyCharging.Value,
                Math.Min(analyzer.CrossingPoints.FullyCharging.Value + 1.0,
                    Math.Min(analyzer.Signals.BatteryVoltage.RangeX.High, analyzer.Signals.BatteryVoltageLP.RangeX.High))
                );
            SignalF signal = new SignalF(analyzer.Signals.BatteryVoltage, chargingWindow.Low,
                chargingWindow.High);
            signal.Subtract(new SignalF(analyzer.Signals.BatteryVoltageLP, chargingWindow.Low, chargingWindow.High));
            // A 1 s window gives 100 slices; a window under 10 ms gives zero slices, and no
            // result is produced.
            RangeD[] ranges = new RangeD[(int)(chargingWindow.Length / 0.01)];
            if (ranges.Length == 0)
            {
                return;
            }
            double sum = 0;
            for (int jj = 0; jj < ranges.Length; ++jj)
            {
                // Slices are laid end to end from the window start, each 10 ms wide.
                double x = chargingWindow.Low + (jj * 0.01);
                // GetRangeY gives the lowest and highest voltage in the slice. For example,
                // samples from 13.9 V to 14.3 V give a Length of 0.4 V.
                ranges[jj] = analyzer.Signals.BatteryVoltage.GetRangeY(x, x + 0.01);
                sum += ranges[jj].Length;
            }
            // Mean peak-to-peak span over all slices. For example, 100 slices summing to 60 V give
            // 0.6 V.
            sum /= ranges.Length;

            Value = sum;

            // The result starts as pass, and the checks below only make it worse.
            Result = TestResult.Pass;
            // Over 1.0 V fails, over 0.5 V up to 1.0 V warns, and 0.5 V or less passes. For
            // example, 0.7 V warns.
            if (Value > 1.0)
            {
                Result = TestResult.Fail;
            }
            else if (Value > 0.5)
            {
                Result = TestResult.Warn;
            }

            Error = false;
        }

        #endregion
    }
}
