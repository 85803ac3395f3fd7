/*
 * Builds display names for a result made from several channels. Both methods pass the first
 * non-null result's channel index, the current display mode and the display channels matching the
 * stored results to the configuration behaviour's GetResultsName. The two methods differ only in
 * the final flag.
 */
using System.Collections.Generic;
using System.Linq;
using QuavoRix;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;

internal class MultiChannelResultsNameCreator : IResultsNameCreator
{
    private readonly IVibrationSettings vibrationSettings;

    /// <summary>
    /// The enumerable is kept as given and enumerated again on every title or tooltip request.
    /// </summary>
    private readonly IEnumerable<IResults> averageResults;

    internal MultiChannelResultsNameCreator(IVibrationSettings vibrationSettings, IEnumerable<IResults> results)
    {
        this.vibrationSettings = vibrationSettings;
        averageResults = results;
    }
    public string CreateListViewTitle()
    {
        // At least one non-null result is required, since the channel index is read from it below.
        var channel = averageResults.NotNull().FirstOrDefault();
        // ChannelIndex is zero-based while ChannelNum is compared one-based, so index 0 matches
        // display channel 1.
        var averageCountValues = averageResults.NotNull().Select(r => (r.ChannelIndex + 1));
        var channels = vibrationSettings.DisplayChannels.Where(c => averageCountValues.Contains(c.ChannelNum)).ToList();
        return vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetResultsName(channel.ChannelIndex,
            vibrationSettings.CurrentDisplayMode, channels, false);
    }

    public string CreateTooltipHeader()
    {
        var channel = averageResults.NotNull().FirstOrDefault();
        var averageCountValues = averageResults.NotNull().Select(r => (r.ChannelIndex + 1));
        var channels = vibrationSettings.DisplayChannels.Where(d => averageCountValues.Contains(d.ChannelNum)).ToList();
        // Passing true here, against false for the list view title, is the only difference between
        // the tooltip header and the title.
        return vibrationSettings.ChannelConfig.ConfigurationBehaviour.GetResultsName(channel.ChannelIndex,
            vibrationSettings.CurrentDisplayMode, channels, true);
    }
}
