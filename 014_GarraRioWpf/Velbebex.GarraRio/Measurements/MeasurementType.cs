namespace Velbebex.Measurements
{
    /// <summary>
    /// The measurements GarraRio makes on a channel's waveform (<see cref="MeasurementCalculator"/>).
    /// </summary>
    public enum MeasurementType
    {
        /// <summary>Cycles a second, from the time between rising edges.</summary>
        Frequency,

        /// <summary>The time between rising edges.</summary>
        CycleTime,

        /// <summary>The part of a cycle spent high, in percent.</summary>
        DutyCycle,

        /// <summary>The time from a rising edge to the next falling one.</summary>
        HighPulseWidth,

        /// <summary>The time from a falling edge to the next rising one.</summary>
        LowPulseWidth,

        /// <summary>The time a rising edge takes from 10 % to 90 % of the waveform's span.</summary>
        RiseTime,

        /// <summary>The time a falling edge takes from 90 % to 10 % of the waveform's span.</summary>
        FallTime,

        Maximum,

        Minimum,

        PeakToPeak,

        /// <summary>The mean of the samples.</summary>
        DcAverage,

        /// <summary>The RMS of the samples less their mean.</summary>
        AcRms,

        /// <summary>The RMS of the samples.</summary>
        TrueRms
    }
}
