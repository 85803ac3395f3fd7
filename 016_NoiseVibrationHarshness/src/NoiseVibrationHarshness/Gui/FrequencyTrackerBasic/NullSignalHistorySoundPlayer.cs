using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    /// <summary>
    /// This is a dummy implementation of the <see cref="ISignalHistorySoundPlayer"/> interface
    /// which is used when per-signal-history audio recording and playback is disabled.
    /// 
    /// <para>
    /// Null object pattern is used here as a means to avoid excessive
    /// runtime null checks.
    /// </para>
    /// </summary>
    public sealed class NullSignalHistorySoundPlayer : ISignalHistorySoundPlayer
    {
        public void Dispose() { }
    }
}
