/*
 * Builds display names for a result from one channel. It always asks GetResultsName for the Single
 * display mode with the full display channel list, so only the channel number and the title or
 * tooltip flag vary.
 */
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class SingleChannelResultsNameCreator : IResultsNameCreator
    {
        private readonly IVibrationSettings vibrationSettings;
        private readonly int channel;

        public SingleChannelResultsNameCreator(IVibrationSettings vibrationSettings, int channel)
        {
            this.vibrationSettings = vibrationSettings;
            this.channel = channel;
        }

        public string CreateListViewTitle()
        {
            return vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetResultsName(channel,
                DisplayMode.Single, vibrationSettings.DisplayChannels, false);
        }

        public string CreateTooltipHeader()
        {
            // True selects the tooltip wording; the list view title passes false.
            return vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetResultsName(channel,
                DisplayMode.Single, vibrationSettings.DisplayChannels, true);
        }
    }
}
