/*
 * Resolves channel letters against the configuration a behaviour object supplies.
 * CreateChannelConfiguration turns a string such as "AB-D" into Channel objects indexed by
 * position, and lookups upper-case the requested letter and search for a matching tag. Index -1
 * means there is no configuration or no match; GetChannel then returns null, while
 * GetChannelLetter passes -1 to the helper, which throws.
 */
using System;
using System.Collections.Generic;
using System.Linq;

namespace MelnoZa.Common
{
    public class ChannelConfiguration<T> where T : IChannelConfigurationBehaviour
    {
        public ChannelConfiguration(T configurationBehavior)
        {
            ConfigurationBehaviour = configurationBehavior;
        }

        public T ConfigurationBehaviour { get; }

        public Velbebex.Devices.IChannel GetChannel(char ch)
        {
            int channelIndex = GetChannelIndex(ch);
            if (channelIndex < 0)
            {
                return null;
            }

            return ConfigurationBehaviour.Converter.Channel[channelIndex];
        }

        public int GetChannelIndex(char ch)
        {
            var currentConfiguration = GetChannelConfiguration();
            if (currentConfiguration == null)
            {
                return -1;
            }
            // SingleOrDefault throws if two channels share a tag; tags are not upper-cased, so a
            // lowercase tag in the configuration never matches.
            var match = currentConfiguration.SingleOrDefault(a => a.Tag == 
                                                                  char.ToUpper(ch));
            if (match == null)
            {
                return -1;
            }

            return match.Index;
        }

        public char GetChannelLetter(char ch)
        {
            var channelIndex = GetChannelIndex(ch);
            // Maps the position back to A–D, not to the tag: with configuration "-BCA", 'a' gives
            // index 3 and letter 'D'.
            return ChannelConfigurationHelper.GetChannelLetter(channelIndex);
        }

        private IEnumerable<Channel> GetChannelConfiguration()
        {
            return ConfigurationBehaviour.GetCurrentConfiguration();
        }
    }

    public static class ChannelConfigurationHelper
    {
        public static char GetChannelLetter(int channelIndex)
        {
            char[] channels = 
            { 'A', 'B', 'C', 'D' };

            if (channelIndex < 0 || channelIndex >= channels.Length)
            {
                throw new Exception($"Channel index {channelIndex} does not exist in configuration.");
            }

            return channels[channelIndex];
        }

        public static List<Channel> CreateChannelConfiguration(string configuration)
        {
            var list = new List<Channel>();

            foreach (char ch in configuration)
            {
                // The index is the position in the string, so '-' entries still take up an index.
                var channel = new Channel(index: list.Count, c: ch);
                list.Add(channel);
            }

            return list;
        }
    }
}
