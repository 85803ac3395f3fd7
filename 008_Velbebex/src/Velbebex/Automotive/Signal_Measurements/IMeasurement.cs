using BrivaVik.Signals;
using BrivaVik.Units;
using System;

namespace Velbebex.Automotive.Signal_Measurements
{
    /// <summary>
    /// Interface that the Measurement class is based on.
    /// </summary>
    public interface IMeasurement : IComparable<IMeasurement>, ICloneable
    {
        /// <summary>
        /// Gets the name of the measure 
        /// </summary>
        string Name { get; }

        /// <summary>
        /// Gets the value of the result 
        /// </summary>
        double Result { get; }

        /// <summary>
        /// Gets the Units the measurement is in
        /// </summary>
        SIDerivedUnit Unit { get; }

        /// <summary>
        /// Performs the measurement on a signal.
        /// </summary>
        /// <param name="signal">
        /// A object of the SignalF class containing the signal to be measured
        /// </param>
        void PerformMeasurement(SignalF signal);
    }
}
