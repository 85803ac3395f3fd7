/*
 * Builds candidate channel layouts from a comma-separated string once, at construction, and
 * reports the first whose channel count equals the converter's current channel count.
 */
using System.Collections.Generic;
using System.Linq;
using MelnoZa.Common;
using Velbebex.Devices;

class ChannelConfigurationBehaviour : IChannelConfigurationBehaviour
{
    IConverter converter;

    private readonly List<List<Channel>> _possibleConfigs = new List<List<Channel>>();

    public ChannelConfigurationBehaviour(string configs, IConverter converter)
    {
        Converter = converter;

        foreach (var config in configs.ToUpper().Split(','))
        {
            _possibleConfigs.Add(ChannelConfigurationHelper.CreateChannelConfiguration(config));

        }
    }

    public IConverter Converter
    {
        get { return converter; }
        private set { converter = value; }
    }

    public IEnumerable<Channel> GetCurrentConfiguration()
    {
        // Candidates are tried in input order, so for equal counts the earlier entry wins;
        // FirstOrDefault yields null when no count matches.
        return _possibleConfigs.FirstOrDefault(MatchesConfig);
    }

    private bool MatchesConfig(List<Channel> config)
    {
        return Converter.Channel.Count == config.Count;
    }
    
}
