/*
 * Measures the charging current from the FullyCharging crossing to the end of the
 * BatteryCurrentLLP signal and reports one magnitude for it. That span is split into ten equal
 * segments of samples, each segment is averaged, and Value is the absolute median of the ten
 * averages. The eleven segment edges are kept in X units in SegmentBoundaries so callers can
 * locate the segments. Run returns with Error true when the current signal, the cranking stop time
 * or the crossing is missing, or when fewer than ten samples follow the crossing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BatteryTest.Interfaces;
using BatteryTest.Properties;
using Velbebex.Common;
using BrivaVik;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BatteryTest.Analyser.Charging
{
    public class ChargingCurrentProcessor : IValueStep, IStepReport, IProcessingStep
    {
        #region Private Fields

        private double[] _segmentBoundaries;
        private bool _error;
        private double _value;

        #endregion

        #region Constructors

        public ChargingCurrentProcessor()
        {
            Error = true;
        }

        #endregion

        #region Properties

        public double[] SegmentBoundaries
        {
            get { return _segmentBoundaries; }
            private set { _segmentBoundaries = value; }
        }

        public bool Error
        {
            get { return _error; }
            private set { _error = value; }
        }

        public string Description
        {
            get { return Resources.CaptionCurrent; }
        }

        public double Value
        {
            get { return _value; }
            private set { _value = value; }
        }

        public string StringValue
        {
            get { return new EngineeringNumber(Convert.ToSingle(Value), EngineeringUnit.Amps).ToString(2); }
        }

        public ResultSection Section
        {
            get { return ResultSection.Charging; }
        }

        #endregion

        #region Public Methods

        public void Run(BatteryTestAnalyser analyzer)
        {
            // The window starts at the FullyCharging crossing, which this check also tests for
            // null.
            if (analyzer.Signals.BatteryCurrentLLP == null || analyzer.CrankingTimes.Stop == null ||
                analyzer.CrossingPoints.FullyCharging == null)
            {
                return;
            }

            // The window runs from the crossing to one second later, clipped to the end of the
            // shorter voltage signal. Only its Low edge is used below.
            RangeD chargingWindow = new RangeD(analyzer.CrossingPoints.FullyCharging.Value,
                Math.Min(analyzer.CrossingPoints.FullyCharging.Value + 1.0,
                    Math.Min(analyzer.Signals.BatteryVoltage.RangeX.High,
                        analyzer.Signals.BatteryVoltageLP.RangeX.High)));

            // Sample index of the window start. From here dataPoint walks forward through all ten
            // segments.
            int dataPoint = analyzer.Signals.BatteryCurrentLLP.ConvertX(chargingWindow.Low);
            // Segments cover everything from the start index to the end of the signal, not just
            // the one-second window. For example, 1000 remaining samples give 100 per segment, and
            // 1005 give 100 with the last 5 left out.
            int numSamplesPerSegment =
                (int)
                    Math.Floor((analyzer.Signals.BatteryCurrentLLP.Length - dataPoint)/
                               10.0);
            // Fewer than ten remaining samples would make every segment empty, so no result is
            // produced.
            if (numSamplesPerSegment < 1)
            {
                return;
            }
            List<double> segmentAverages = new List<double>(10);
            // The first boundary is the start index converted back to X. With one boundary added
            // per segment, the list ends with 11 entries.
            List<double> segmentBoundaries =
                new List<double>()
                {
                    analyzer.Signals.BatteryCurrentLLP.ConvertX(dataPoint)
                };

            for (int segment = 0; segment < 10; ++segment)
            {
                double sum = 0;
                for (int jj = 0; jj < numSamplesPerSegment; ++jj)
                {
                    // The post-increment carries the index across segment borders, so segments are
                    // contiguous and never overlap.
                    sum += analyzer.Signals.BatteryCurrentLLP.Data[dataPoint++];
                }
                // Each segment holds at least one sample here, so the average is always defined.
                segmentAverages.Add(sum/numSamplesPerSegment);
                // The boundary is recorded after the inner loop, so it marks the end of this
                // segment and the start of the next.
                segmentBoundaries.Add(analyzer.Signals.BatteryCurrentLLP.ConvertX(dataPoint));
            }

            // The median of ten values resists one odd segment, and Abs makes the reported current
            // non-negative whatever the sign of the signal.
            Value = Math.Abs(ArrayTools.Median(segmentAverages.ToArray()));
            SegmentBoundaries = segmentBoundaries.ToArray();
            Error = false;
        }

        #endregion
    }
}
