/*
 * Describes an I2S decoder to the host framework purely through settings: three channels, bits
 * sampled on clock edges, a packet started by word-select edges, and one repeating "Data" packet
 * shown in hexadecimal. Each property getter builds a new dictionary, list or settings object on
 * every read, so nothing is shared between calls. Packet structure is tied together by the string
 * "Data", which PacketTypes, GetPossibleNextPacketTypes, GetPacketFields and TableColumns must all
 * use alike. The hook methods at the end do nothing, or return null or zero.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class I2sProtocolPlugin : BaseProtocolPlugin
{
    public override string Protocol { get { return "I2S"; } }
    public override IProtocolBaudRate BaudRate { get { return new ProtocolBaudRate(1, float.NaN, false); } }
    public override IProtocolBusBitOrder BusBitOrder { get { return new ProtocolBusBitOrder(SerialBitOrder.MSB, "SerialDecoding.Tag_BusBitOrder"); } }
    public override IProtocolBitEncoding BitEncoding { get { return new ProtocolBitEncoding(SerialBitEncoding.HighIsOne); } }
    public override IProtocolBitEncodingTransformation BitTransformations { get { return null; } }
    public override IProtocolInvertPacketSettings InvertPacketBits { get { return new ProtocolInvertPacketSettings(false, ""); } }
    public override IProtocolBitStuffingDefinition BitStuffing { get { return null; } }

    #region Protocol-specific data

    /// <summary>
    /// Keys 0 (data), 1 (clock) and 2 (word select) are the channel indices that
    /// ReferenceChannelDefinition, BitValidConditions and PacketStartConditions refer to, so
    /// renumbering a channel here means changing those keys as well.
    /// </summary>
    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            Dictionary<int, IProtocolChannelDefinition> ch = new Dictionary<int, IProtocolChannelDefinition>();
            ProtocolChannelDefinition dataChannel = new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN);
            ch.Add(0, dataChannel);
            ProtocolChannelDefinition clockChannel = new ProtocolChannelDefinition("Clock", false, float.NaN, float.NaN);
            ch.Add(1, clockChannel);
            ProtocolChannelDefinition wordSelectChannel = new ProtocolChannelDefinition("Word Sel", false, float.NaN, float.NaN);
            ch.Add(2, wordSelectChannel);
            return ch;
        }
    }

    /// <summary>
    /// Overrides the base member, so the host sees it through IProtocolPlugin; channel 1 is the
    /// clock, matching the key used in BitValidConditions.
    /// </summary>
    public override IProtocolReferenceChannelDefinition ReferenceChannelDefinition { get { return new ProtocolReferenceChannelDefinition(1, true); } }

    /// <summary>
    /// Also an override. Keyed by channel index: bits are taken only on falling
    /// edges of channel 1 (clock), while channel 0 supplies the bit value.
    /// </summary>
    public override Dictionary<int, IPacketCondition> BitValidConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> bitValidConditions = new Dictionary<int, IPacketCondition>();
            PacketSignalEdgeCondition clockEdge = new PacketSignalEdgeCondition(SignalEdge.Falling, "SerialDecoding.Tag_ClockSamplingEdge");
            bitValidConditions.Add(1, clockEdge);
            return bitValidConditions;
        }
    }

    /// <summary>
    /// Keyed by channel 2 (word select). Only a rising edge starts a packet and a falling edge does
    /// not, so one packet runs from one rising edge toward the next.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> packetStartConditions = new Dictionary<int, IPacketCondition>();
            PacketSignalEdgeCondition wordSelectEdge = new PacketSignalEdgeCondition(SignalEdge.Rising, null);
            packetStartConditions.Add(2, wordSelectEdge);
            return packetStartConditions;
        }
    }

    /// <summary>
    /// An empty dictionary rather than null, so no channel event is defined as ending a packet.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketEndConditions { 
        get 
        {
            return new Dictionary<int, IPacketCondition>();
        }
    }

    /// <summary>
    /// Returning true lets the bit sampled at the word-select start edge take part in decoding.
    /// Together with NumBitsDelayAfterStart, it sets where a word begins relative to that edge.
    /// </summary>
    public override bool IsBitValidAtStartCondition { get { return true; } }

    public override IProtocolPacketLengthRecogniser PacketLength { get { return null; } }
    public override bool ShowStartCondition { get { return false; } }
    public override bool ShowEndCondition { get { return false; } }
    public override int NumBitsDelayAfterStart { get { return 2; } }

    /// <summary>
    /// "Data" is the only packet type. Its name must match the checks in GetPossibleNextPacketTypes
    /// and GetPacketFields.
    /// </summary>
    public override List<string> PacketTypes
    {
        get
        {
            var packetTypes = new List<string>();
            packetTypes.Add("Data");
            return packetTypes;
        }
    }

    public override List<string> PacketsFollowingStartCondition
    {
        get
        {
            return new List<string>();
        }
    }

    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            Dictionary<string, IProtocolTableColumn> tableColumns = new Dictionary<string, IProtocolTableColumn>();
            ProtocolTableColumn dataColumn = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Data", dataColumn);
            return tableColumns;
        }
    }

    /// <summary>
    /// "Data" may only be followed by "Data", so packets repeat without limit. Any other name gets
    /// an empty list, not null.
    /// </summary>
    public override List<string> GetPossibleNextPacketTypes(string packetName)
    {
        List<string> packets = new List<string>();
        if (packetName == "Data")
                packets.Add("Data");
        return packets;
    }

    /// <summary>
    /// Only "Data" gets a field definition. Any other name returns an empty list.
    /// </summary>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        List<IProtocolPacketField> packetFields = new List<IProtocolPacketField>();
        if (packetName == "Data")
        {
            List<string> conditionList = new List<string>();
            List<string> refFieldName = new List<string>();
            List<string> refFieldValue = new List<string>();
            List<int> startBitSequence = new List<int>();
            // The field is named "Data", the same key as in TableColumns, so decoded values go to
            // the hexadecimal column. The empty lists and -1 values are passed to the field
            // constructor as they stand.
            ProtocolPacketField dataField = new ProtocolPacketField("Data", -1, null, false, true, refFieldName, String.Empty, conditionList, "", true,
                new PacketFieldEndDefinition(refFieldValue, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, startBitSequence), new PacketFieldVariableLengthRecogniser(String.Empty, String.Empty), String.Empty);
            packetFields.Add(dataField);
        }

        return packetFields;
    }

    /// <summary>
    /// Returns 0 whatever field name or decoded field is passed in.
    /// </summary>
    public override int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
    {
        return 0;
    }
    #endregion

    #region Prototypes
    public override void Initialize()
    { }

    public override void UpdateSettings(bool bitsInverted)
    { }

    /// <summary>
    /// Returns null rather than an empty dictionary, so this plugin offers no additional settings.
    /// </summary>
    public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        return null;
    }
    public override void UpdateAdditionalSetting(string refId, int newValueIndex)
    { }


    /// <summary>
    /// Returns null for any packet id, error id or bytes, so no decoded fields are passed back.
    /// </summary>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
        return null;
    }

    #endregion

}
