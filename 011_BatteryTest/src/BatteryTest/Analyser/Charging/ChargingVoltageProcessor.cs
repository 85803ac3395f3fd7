/*
 * Measures the charging voltage after cranking stops and grades it against limits per cell. Run
 * splits the low-pass battery voltage, from the cranking stop time to the end of the record, into
 * ten equal segments of samples. The highest segment average becomes Value. The per-cell voltage
 * is then compared with the same temperature polynomial and 2.1 V floor that the charging status
 * step uses. Error stays true when the stop time or the signal is missing, or when fewer than ten
 * samples follow the stop.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Charging
{
    public class ChargingVoltageProcessor : IValueStep, IStepReport, IProcessingStep, IResultStep, IStepWithComment
    {
        #region Private Fields

        private bool _error;
        private double _value;

        private string _comment;
        private TestResult _testResult;

        #endregion

        #region Constructors

        public ChargingVoltageProcessor()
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
            get { return Resources.CaptionVoltage; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Volts).ToString(2); }
        }

        public ResultSection Section
        {
            get { return ResultSection.Charging; }
        }

        public string Comment
        {
            get { return _comment; }
            private set { _comment = value; }
        }

        public TestResult Result
        {
            get { return _testResult; }
            private set { _testResult = value; }
        }

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            if (analyzer.CrankingTimes.Stop == null || analyzer.Signals.BatteryVoltageLP == null)
            {
                return;
            }

            // Sample index where cranking stops. dataPoint then walks forward through all ten
            // segments.
            int dataPoint = analyzer.Signals.BatteryVoltageLP.ConvertX(analyzer.CrankingTimes.Stop.Value);
            // Segments reach the end of the signal. For example, 2000 samples after the stop give
            // 200 per segment, and any remainder under ten samples is left out.
            int numSamplesPerRange =
                (int)Math.Floor((analyzer.Signals.BatteryVoltageLP.Length - dataPoint) / 10.0);
            // Fewer than ten samples after the stop would leave every segment empty, so no result
            // is produced.
            if (numSamplesPerRange < 1)
            {
                return;
            }
            List<double> averageVoltages = new List<double>(10);

            for (int segment = 0; segment < 10; ++segment)
            {
                double sum = 0;
                for (int jj = 0; jj < numSamplesPerRange; ++jj)
                {
                    // The post-increment carries the index across segment borders, so the ten
                    // segments are contiguous.
                    sum += analyzer.Signals.BatteryVoltageLP.Data[dataPoint++];
                }

                // Each segment holds at least one sample here, so the average is always defined.
                averageVoltages.Add(sum/numSamplesPerRange);
            }

            // The maximum, not the median, is kept, so a single high segment sets Value.
            Value = ArrayTools.Max(averageVoltages.ToArray());

            // Rounded to 0.1 V and divided by half the system-voltage enum's integer value. For
            // example, 28.4 V with a value of 24 gives about 2.367 V per cell.
            double actualCellChargeVoltage = Math.Round(Value, 1)/((int) analyzer.Args.BatterySystemVoltage/2.0);
            // The temperature-dependent upper limit per cell is 2.527 V at 0 °C and about 2.440 V
            // at 25 °C.
            double maxChargeLimit = (1E-07 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 4))
                               - (0.00001 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 3))
                               + (0.0004 * Math.Pow(analyzer.Args.CurrentTemperatureInDegreesCelsius, 2))
                               - (0.0088 * analyzer.Args.CurrentTemperatureInDegreesCelsius) + 2.527;

            // Only the too-high case sets Comment, so in the other cases it keeps whatever value
            // it held before.
            if (actualCellChargeVoltage > maxChargeLimit)
            {
                Result = TestResult.Warn;
                Comment = Resources.PleaseCheckVehicle;
            }
            else if (actualCellChargeVoltage < 2.1)
            {
                Result = TestResult.Fail;
            }
            else
            {
                Result = TestResult.Pass;
            }

            Error = false;
        }

        #endregion
    }
}
