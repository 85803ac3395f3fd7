/*
 * Represents one channel for display: its number, the letter that the channel configuration gives
 * it, and whether it is enabled. Lists are built either from every vibration channel of the
 * configuration, all enabled, or from DisplayChannel XML elements. Both paths look up the letter
 * from the first character of the channel number's text. WriteXml stores only the number and the
 * enabled flag, so the letter is worked out again from the configuration when the data is read
 * back.
 */
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Xml;
using MelnoZa.Common;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public class DisplayChannel
    {
        private const string DisplayChannelNode = "DisplayChannel";
        private const string NumberNode = "DisplayChannelNo";
        private const string EnabledNode = "DisplayChannelEnabled";
        char channelName;
        bool enabled;
        int channelNum;

        /// <summary>
        /// Channels created without a flag start enabled.
        /// </summary>
        public DisplayChannel(int channelNum, char channelName) : this(channelNum, channelName, true)
        {
        }

        public DisplayChannel(int channelNum, char channelName, bool enabled)
        {
            ChannelNum = channelNum;
            ChannelName = channelName;
            Enabled = enabled;
        }

        #region Properties

        public char ChannelName
        {
            get { return channelName; }
            private set { channelName = value; }
        }

        public bool Enabled
        {
            get { return enabled; }
            set { enabled = value; }
        }

        public int ChannelNum
        {
            get { return channelNum; }
            private set { channelNum = value; }
        }

        #endregion

        #region Public Methods

        public static List<DisplayChannel> CreateDisplayChannelList(ChannelConfiguration<NvhChannelConfigurationBehaviour> channelConfig, IVibrationSettings vibrationSettings)
        {
            // NoValidation accepts every letter, so each vibration channel in the configuration
            // becomes an enabled DisplayChannel.
            return channelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation()).Select(channel => CreateDisplayChannel(channel, channelConfig)).ToList();
        }

        /// <summary>
        /// The node must contain the DisplayChannel child elements. The list keeps their order.
        /// </summary>
        public static List<DisplayChannel> LoadXml(XmlNode node, ChannelConfiguration<NvhChannelConfigurationBehaviour> config)
        {
            var displayChannelNodeList = XmlHelper.ReadNodes(node, DisplayChannelNode);
            var displayChannelList = new List<DisplayChannel>();
            for (var i = 0; i < displayChannelNodeList.Count; i++)
            {
                displayChannelList.Add(CreateDisplayChannel(displayChannelNodeList[i], config));
            }

            return displayChannelList;
        }

        public static DisplayChannel CreateDisplayChannel(XmlNode node, ChannelConfiguration<NvhChannelConfigurationBehaviour> config)
        {
            // A missing number becomes -1, and a missing enabled flag below becomes false.
            var channelNum = XmlHelper.ReadNode(node, NumberNode, -1);
            // Only the first character of the number's text reaches GetChannelLetter. The number 3
            // gives '3', 12 gives '1', and the -1 default gives '-'.
            var channelName = config.GetChannelLetter(channelNum.ToString()[0]);
            var channelEnabled = XmlHelper.ReadNode(node, EnabledNode, false);
            return new DisplayChannel(channelNum, channelName, channelEnabled);
        }

        /// <summary>
        /// The letter is not written. LoadXml works it out again from the configuration.
        /// </summary>
        public void WriteXml(XmlWriter writer)
        {
            XmlHelper.WriteStartNode(writer, DisplayChannelNode);
            XmlHelper.WriteNode(writer, NumberNode, ChannelNum);
            XmlHelper.WriteNode(writer, EnabledNode, Enabled);
            XmlHelper.WriteEndNode(writer);
        }
        #endregion

        #region Private Methods

        private static DisplayChannel CreateDisplayChannel(int channelNo, ChannelConfiguration<NvhChannelConfigurationBehaviour> channelConfig)
        {
            return new DisplayChannel(channelNo, channelConfig.GetChannelLetter(channelNo.ToString(CultureInfo.InvariantCulture)[0]));
        }

        #endregion
    }
}
