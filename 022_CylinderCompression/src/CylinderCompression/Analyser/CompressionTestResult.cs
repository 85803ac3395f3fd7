using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System.Linq;

namespace CylinderCompression.Analyser
{
    /// <summary>
    /// Output of one test run. It keeps a reference to the arguments it was made from, so later
    /// changes to those arguments show through Arguments.
    /// </summary>
    public class CompressionTestResult
    {
        readonly CompressionTestArguments m_Arguments;

        /// <summary>
        /// Only code in this assembly creates results, so every result is tied to a set of
        /// arguments.
        /// </summary>
        internal CompressionTestResult(CompressionTestArguments arguments)
        {
            m_Arguments = arguments;
            // -1 means no pressure event has been identified, because 0 is a valid index into the
            // events.
            PressureEventIndex = -1;
        }

        /// <summary>
        /// Quick access to the now used args
        /// </summary>
        public CompressionTestArguments Arguments => m_Arguments;

        /// <summary>
        /// The Signal for channel A in the result set
        /// </summary>
        public SignalS ChannelA { get => m_ChannelA; set => m_ChannelA = value; }

        /// <summary>
        /// the Signal for channel B in the result set
        /// </summary>
        public SignalS ChannelB { get => m_ChannelB; set => m_ChannelB = value; }

        /// <summary>
        /// The filtered signal, mostly for debug
        /// </summary>
        public SignalF FilteredSignal { get => m_FilteredSignal; set => m_FilteredSignal = value; }

        /// <summary>
        /// The filtered signal, mostly for debug
        /// </summary>
        public SignalF SlightlyLessFiltered { get => m_SlightlyLessFiltered; set => m_SlightlyLessFiltered = value; }

        /// <summary>
        /// Same a above but with the battery voltage removed for export of p value
        /// </summary>
        public SignalF TruncatedSignal { get => m_TruncatedSignal; set => m_TruncatedSignal = value; }

        /// <summary>
        /// automotive regulator cycled in sub-10Hz, cause solenoids and bulb clusters, this filter removed that
        /// </summary>
        public SignalF SlowBatteryDrop { get => m_SlowBatteryDrop; set => m_SlowBatteryDrop = value; }

        /// <summary>
        /// A slow filter of the trigger used by the interpolator
        /// </summary>
        public SignalF SlowDVdt { get => m_SlowIsolated; set => m_SlowIsolated = value; }

        /// <summary>
        /// The compression solver signal, normally following the progress of the highest voltage peak seen in the single event data
        /// </summary>
        public SignalF CompressionSignal { get => m_CompressionSignal; set => m_CompressionSignal = value; }

        /// <summary>
        /// The pressure solver signal, normally following the progress lowest voltage peak seen in the single event data
        /// </summary>
        public SignalF PressureSignal { get => m_PressureSignal; set => m_PressureSignal = value; }

        /// <summary>
        /// The time of the cranking state (usually between 2 and 5 seconds of the capture)
        /// Can be plotted on the chart to debug any errors derived from the engine not starting cleanly.
        /// </summary>
        public RangeD CrankingRange { get => m_CrankingRange; set => m_CrankingRange = value; }

        /// <summary>
        /// The time range of the valid cylinder events after cranking has started.
        /// </summary>
        public RangeD ValidEventsRange { get => m_ValidEventsRange; set => m_ValidEventsRange = value; }

        /// <summary>
        /// The raw times of all of the combustion events
        /// </summary>
        public double[] Times { get => m_Times; set => m_Times = value; }

        /// <summary>
        /// The average time between all events
        /// </summary>
        public double AverageCylinderTime { get => m_AverageCylinderPeriod; set => m_AverageCylinderPeriod = value; }

        /// <summary>
        /// The interpolated peak of the voltage curve, this is usually a peak compression
        /// </summary>
        public TurningPoint[] TurningPoints { get => m_TurningPoints; set => m_TurningPoints = value; }

        /// <summary>
        /// The RPM of the engine
        /// </summary>
        public double Rpm { get => m_RPM; set => m_RPM = value; }

        /// <summary>
        /// The number of seconds to watch the test signal for. (usually somewhere between 3 and 10)
        /// Keep it as small as you can, but you need to at least three cycles through the firing order.
        /// If it is too big and you reach the end of the firing order you will possibly find events after
        /// the engine has been stopped.
        /// </summary>
        public int CycleCount { get => m_CycleCount; set => m_CycleCount = value; }

        /// <summary>
        /// The index into the Event array of the pressure event, usually 0 but can be n+1
        /// </summary>
        public int PressureEventIndex { get => m_PressureEventIndex; set => m_PressureEventIndex = value; }

        /// <summary>
        /// Results for each cylinder
        /// </summary>
        public CylinderResult[] Cylinder { get => m_CylinderResults; set => m_CylinderResults = value; }

        /// <summary>
        /// Normalized values for each cylinder
        /// </summary>
        public double[] RelativeCylinderValues { get => m_RelativeCylinderValues; set => m_RelativeCylinderValues = value; }

        /// <summary>
        /// Actual pressure values for the peak events of each cylinder
        /// </summary>
        public double[] AbsoluteCylinderValues { get => m_AbsoluteCylinderValues; set => m_AbsoluteCylinderValues = value; }

        /// <summary>
        /// The important result, does the set of cylinders pass the test.
        /// </summary>
        public bool Passed { get => m_Passed; set => m_Passed = value; }

        /// <summary>
        /// Number of cylinders detected
        /// </summary>
        public int IndicatedCylinderCount { get => m_IndicatedCylinderCount; set => m_IndicatedCylinderCount = value; }

        #region Private Fields

        /// <summary>
        /// The ranges start as NaN rather than empty, so a chart or report can tell that cranking
        /// and valid events were never located.
        /// </summary>
        RangeD m_CrankingRange = RangeD.NaN;
        RangeD m_ValidEventsRange = RangeD.NaN;
        SignalS m_ChannelA;
        SignalS m_ChannelB;
        SignalF m_FilteredSignal;
        SignalF m_SlightlyLessFiltered;
        SignalF m_TruncatedSignal;
        SignalF m_SlowBatteryDrop;
        SignalF m_SlowIsolated;
        SignalF m_CompressionSignal;
        SignalF m_PressureSignal;
        /// <summary>
        /// Array properties stay null until the analysis fills them, so readers must check before
        /// indexing.
        /// </summary>
        double[] m_Times;
        double m_AverageCylinderPeriod;
        TurningPoint[] m_TurningPoints;
        double m_RPM;
        int m_CycleCount;
        /// <summary>
        /// Assigned -1 in the constructor, never left at the field default of 0.
        /// </summary>
        int m_PressureEventIndex;
        CylinderResult[] m_CylinderResults;
        double[] m_RelativeCylinderValues;
        double[] m_AbsoluteCylinderValues;
        /// <summary>
        /// Defaults to false, so a result that is never evaluated reads as a fail.
        /// </summary>
        bool m_Passed;
        int m_IndicatedCylinderCount;

        #endregion Private Fields
    }
}
