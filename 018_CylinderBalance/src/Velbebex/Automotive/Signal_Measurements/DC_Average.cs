using System;

using Velbebex.Automotive.DSP;

using Velbebex.Automotive.Signal_Measurements;

namespace Velbebex.Automotive.Signal_Measurements
{
    #region Class DC_Average

    /// <summary>
    /// Provides a class for calculating the average value of a signal
    /// </summary>
    public class DC_Average
    {
        #region Properties
        private double m_Result;
        public double Result
        {
            get { return m_Result; }
            private set { m_Result = value; }
        }

        #endregion

        #region Methods
        /// <summary>
        /// Performes DC_Average calculation
        /// </summary>
        /// <param name="signal"></param>
        /// <returns></returns>
        public static double Measurement(BrivaVik.Signals.SignalF signal)
        {
            // Averages over the whole signal, so the range is from index 0 up to the signal
            // length.
            return Measurement(signal, 0, signal.Length);
        }

        /// <summary>
        /// Performes DC_Average calculation
        /// </summary>
        /// <param name="signal"></param>
        /// <param name="start"></param>
        /// <param name="end"></param>
        /// <returns></returns>
        public static double Measurement(BrivaVik.Signals.SignalF signal, int start, int end)
        {
            //Check parameters
            if (start > end) throw new MeasurementRangeException(start, end);

            //Do measurement
            return StatsClass.CalculateMean(signal.Data, start, end);
        }

        /// <summary>
        /// Performes DC_Average calculation
        /// </summary>
        /// <param name="signal"></param>
        public void PerformMeasurement(BrivaVik.Signals.SignalF signal)
        {
            // Stores the whole-signal average so it can be read back through Result.
            Result = Measurement(signal);
        }

        /// <summary>
        /// Creates a shallow copy of this instance
        /// </summary>
        /// <returns></returns>
        public object Clone()
        {
            // The copy is shallow, but the only field is a double, so the clone is fully
            // independent.
            return this.MemberwiseClone();
        }
        #endregion
    }
    #endregion
}

/// <summary>
/// The exception that is thrown when an invalid value was passed to a method
/// </summary>
class MeasurementRangeException : Exception
{
    private readonly static string defaultMessage = "InvalidMeasurementParameter_DefaultMessage";

    private readonly int start;
    private readonly int end;

    public MeasurementRangeException(int start, int end)
        : base(defaultMessage)
    {
        this.end = end;
        this.start = start;
    }

    public override string Message
    {
        get
        {
            // The message reports the rejected range together with the fixed default text.
            return defaultMessage + " : Start = " + start.ToString() + " End = " + end.ToString();
        }
    }
}
