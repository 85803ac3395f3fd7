using System;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    /// <summary>
    /// Plays the recorded signals of a signal history while it is played back; released with Dispose
    /// when playback stops (<see cref="SignalHistorySoundPlayer"/>, <see cref="NullSignalHistorySoundPlayer"/>).
    /// </summary>
    public interface ISignalHistorySoundPlayer : IDisposable
    {
    }
}
