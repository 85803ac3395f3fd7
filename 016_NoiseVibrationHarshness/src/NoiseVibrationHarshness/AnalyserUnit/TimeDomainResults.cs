/*
 * Holds one channel's time-domain signal and its zero-based channel index. Both are fixed at
 * construction. The label is produced on each read by a single-channel name creator for that
 * index.
 */
using NoiseVibrationHarshness.VibrationSettings;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class TimeDomainResults : ITimeDomainResults
    {
        private readonly IVibrationSettings vibrationSettings;
        private int channelIndex;

        public TimeDomainResults(int channel, Signal signal, IVibrationSettings vibrationSettings)
        {
            this.vibrationSettings = vibrationSettings;
            Data = signal;
            ChannelIndex = channel;
        }

        #region Implementation of ITimeDomainResults
        public int ChannelIndex
        {
            get => channelIndex;
            private set => channelIndex = value;
        }

        public string Label =>
            new SingleChannelResultsNameCreator(vibrationSettings, ChannelIndex).CreateListViewTitle();

        public Signal Data { get; private set; }

        #endregion Implementation of ITimeDomainResults
    }
}
