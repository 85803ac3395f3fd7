using Velbebex.GarraRio.ProtocolDecoderPlugins;
using System.Collections.Generic;

/// <summary>
/// This class implements a GarraRio protocol decoder plugin for ARINC429 [BETA].
/// </summary>
public class Arinc429DecoderPlugin : BaseProtocolPlugin
{
    /**************************************************************
     *  Overrides
     *  
     *  These are over-riden in order to specify the behaviour of
     *  the plugin.
     *************************************************************/


    #region Definition of Basic Protocol Settings

    /// <summary>
    /// Unique name of the protocol. The 'name' of the plugin which will be shown
    /// in the add new protocol drop down box in GarraRio.
    /// </summary>
    override public string Protocol 
    {
        get { return "ARINC 429 [BETA]"; }
    }
 
    /// <summary>
    /// Controls whether the user can modify the Protocol BaudRate.
    /// </summary>
    override public IProtocolBaudRate BaudRate
    {
        // Baud rate 0 with a NaN value and the flag false means the user is not given a rate to
        // edit here.
        get { return new ProtocolBaudRate(0, float.NaN, false); }
    }

    /// <summary>
    /// Controls whether the user can modify the Protocol Bus Bit Order.
    /// </summary>
    override public IProtocolBusBitOrder BusBitOrder
    {
        // The bus carries the least significant bit first. The per-field order in GetPacketFields
        // is applied on top of this.
        get { return new ProtocolBusBitOrder(SerialBitOrder.LSBFirst, "SerialDecoding.Tag_BusBitOrder"); }
    }

    /// <summary>
    /// Controls whether the user can modify the Protocol Bit Encoding.
    /// </summary>
    override public IProtocolBitEncoding BitEncoding
    {
        get { return new ProtocolBitEncoding(SerialBitEncoding.StandardUART_Output_AsserHigh); }
    }

    /// <summary>
    /// Controls whether the user can modify the Protocol Bit Transformations.
    /// </summary>
    override public IProtocolBitEncodingTransformation BitTransformations
    {
        // Null means no bit transformation is applied.
        get { return null; }
    }

    /// <summary>
    /// Controls whether the user can configure the decoder to interpret the 1s and 0s as being  inverted.
    /// </summary>
    override public IProtocolInvertPacketSettings InvertPacketBits
    {
        // False with an empty tag means bits are never inverted.
        get { return new ProtocolInvertPacketSettings(false, ""); }
    }

    /// <summary>
    /// Controls whether the user can configure the decoder to whether the protocol has bitstuffing or not.
    /// </summary>
    override public IProtocolBitStuffingDefinition BitStuffing
    {
        get 
        {
            // Null means the bus has no bit stuffing.
            return null;
        }
    }
    #endregion


    #region Definition of Basic Protocol Settings

    /// <summary>
    /// Defines the channels used by the decoder.
    /// </summary>
    override public Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            Dictionary<int, IProtocolChannelDefinition> channelDetails = new Dictionary<int, IProtocolChannelDefinition>();
            // This is the only channel, at key 0, with a -2 to 2 range given as floats. The start
            // condition and fields all read from this one channel, and there is no clock channel.
            IProtocolChannelDefinition channel = new ProtocolChannelDefinition("Data", false, -2f, 2f);
            channelDetails.Add(0, channel);

            return channelDetails;
        }
    }

    /// <summary>
    /// Controls whether the user can configure a reference channel, i.e. a clock.
    /// </summary>
    override public IProtocolReferenceChannelDefinition ReferenceChannelDefinition
    {
        get 
        {
            // Null means there is no reference or clock channel; timing comes from the single data
            // channel.
            return null;
        }
    }

    /// <summary>
    /// These define the criteria used to declare a bit in a packet as either a 1 or a 0.
    /// </summary>
    override public Dictionary<int, IPacketCondition> BitValidConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> bitValidConditions = new Dictionary<int, IPacketCondition>();
            // This stays empty, so the plugin adds no extra criteria for judging a bit as 1 or 0
            // beyond the chosen bit encoding.
            return bitValidConditions;
        }
    }

    /// <summary>
    /// These define the criteria (edges) for the start the packet(s).
    /// More than one start condition allows for the ability to show and search for multiple packets.
    /// </summary>
    override public Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> packetStartConditions = new Dictionary<int, IPacketCondition>();
            // Each word starts on a rising edge on channel 0. With ShowStartCondition false, the
            // user cannot change this, so decoding depends entirely on this edge.
            IPacketCondition packetStartEdgeCondition = new PacketSignalEdgeCondition(SignalEdge.RisingEdge, "SerialDecoding.Tag_PacketStartEdge");
            packetStartConditions.Add(0, packetStartEdgeCondition);

            return packetStartConditions;
        }
    }

    /// <summary>
    /// These define the end criteria for a packet.  This criteria defines one or more end 
    /// conditions.  Not all packets will terminate on the same condition.
    /// </summary>
    override public Dictionary<int, IPacketCondition> PacketEndConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> packetEndConditions = new Dictionary<int, IPacketCondition>();
            // This dictionary is left empty on purpose. No end condition is defined, so a packet
            // ends when the fixed 32 bits of fields have been read.
            return packetEndConditions;
        }
    }

    /// <summary>
    /// With a lot of protocols the start condition is a 1 or a 0, in most cases this information
    /// is not required and this tells the decoder to ignore the value of that bit.
    /// </summary>
    override public bool IsBitValidAtStartCondition
    {
        // False means the value of the bit at the start edge is not ignored and is counted as part
        // of the word.
        get { return false; }
    }

    /// <summary>
    /// This returns a packet length recognniser object. This allows the plugin to dynamically 
    /// change the packet length based on the value of a particular field within the packet, such as a length field.
    /// This functionality is totally optional the plugin must return null if the packet does not require 
    /// the functionality.
    /// </summary>
    override public IProtocolPacketLengthRecogniser PacketLength
    {
        // Null is required when the length is fixed. The fields in GetPacketFields always total 32
        // bits, so no length recogniser is needed.
        get { return null; }
    }

    /// <summary>
    /// This determines whether the protocol settings window will show or hide the
    /// controls that allow the user to modify the packets start condition(s).
    /// </summary>
    override public bool ShowStartCondition
    {
        get { return false; }
    }

    /// <summary>
    /// This determines whether the protocol settings window will show or hide the
    /// controls that allow the user to modify the packet end condition(s).
    /// </summary>
    override public bool ShowEndCondition
    {
        get { return false; }
    }

    /// <summary>
    /// This (rarely required setting) is used when the packet start condition
    /// is to be used to trigger the start of the packet, but the decoding
    /// should be delayed until a clear stage is reached.  Some interfaces need
    /// a total end of data transmission before retrieving this and this allows
    /// the packet being decoding to be cleared and the error at the end of a packet to be avoided.
    /// This is possibly over complicated and should be considered carefully before using.
    /// </summary>
    override public int NumBitsDelayAfterStart
    {
        // Zero means decoding begins at the start edge itself, with no bits skipped.
        get { return 0; }
    }

    /// <summary>
    /// This contains a simple list of the names of all packets being decoded by the plugin.
    /// </summary>
    override public List<string> PacketTypes
    {
        get
        {
            List<string> packetTypes = new List<string>();

            // "Data" is the only packet type, and GetPacketFields builds fields only for this
            // exact name.
            packetTypes.Add("Data");

            return packetTypes;
        }
    }

    /// <summary>
    /// This defines which packets types will follow the start condition of a packet.
    /// </summary>
    override public List<string> PacketsFollowingStartCondition
    {
        get
        {
            List<string> packetsFollowingStartCondition = new List<string>();
            // This stays empty, so no packet type is declared to follow the start condition.
            return packetsFollowingStartCondition;
        }
    }

    /// <summary>
    /// This defines the columns for the protocol table display.
    /// </summary>
    override public Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            Dictionary<string, IProtocolTableColumn> tableColumns = new Dictionary<string, IProtocolTableColumn>();

            // Columns are added in the reverse of the field order in GetPacketFields, and each key
            // must match a field name there exactly ("Parity", "Sign/Status Matrix", "Data",
            // "Source/Destination Id", "Label"). A misspelled key gives a column with no matching
            // field.
            IProtocolTableColumn parity = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Parity", parity);
            IProtocolTableColumn ssiMask = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Sign/Status Matrix", ssiMask);
            IProtocolTableColumn data = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Data", data);
            IProtocolTableColumn sDi = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Source/Destination Id", sDi);
            IProtocolTableColumn label = new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true);
            tableColumns.Add("Label", label);

            return tableColumns;
        }
    }
    #endregion

    #region The Main Event


    /// <summary>
    /// For a given packet, this function returns the possible packets that can follow it.
    /// This is used for automated searching by velbebex technology devices.
    /// </summary>
    /// <param name="packetName"></param>
    /// <returns>A list of the packets that can follow a particular packet.</returns>
    override public List<string> GetPossibleNextPacketTypes(string packetName)
    {
        List<string> nextPacketTypes = new List<string>();
        // A single packet type has no defined successors, so the list is always empty.
        return nextPacketTypes;
    }

    /// <summary>
    /// This retrieves the settings for a given type of packet, including field names, length, position,
    /// ignore criteria and a lot more.  Read the help documentation for more info.... 
    /// </summary>
    /// <param name="packetName">The name of the packet as defined in PacketTypes.</param>
    /// <returns>A dictionary of protocol fields that provide details of a particular packet type.</returns>
    override public List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        var packetFields = new List<IProtocolPacketField>();

        // Any other name returns an empty list; the comparison is exact and case sensitive.
        if (packetName == "Data")
        {
            List<string> unsignedInterpretations = new List<string>();
            List<string> unsignedDescriptions = new List<string>();
            List<string> useIfPreviousFieldMatchVals = new List<string>();
            List<int> ignoreIfZeroBits = new List<int>();
            // Field order in this list is the order bits are read off the wire; with the bus sent
            // LSB first, the first 8 bits form the label, and this field alone reverses them to
            // MSB first so the label reads as it is written. The lengths sum to 32 (8 + 2 + 19 + 2
            // + 1), which must stay true for a full word.
            IProtocolPacketField label = new ProtocolPacketField("Label", 8, SerialBitOrder.MSBFirst, false, true, unsignedDescriptions, "", unsignedInterpretations, "", false, new PacketFieldEndDefinition(useIfPreviousFieldMatchVals, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, ignoreIfZeroBits), new PacketFieldVariableLengthRecogniser("", ""), "");
            packetFields.Add(label);

            List<string> unsignedInterpretations3 = new List<string>();
            List<string> unsignedDescriptions3 = new List<string>();
            List<string> useIfPreviousFieldMatchVals3 = new List<string>();
            List<int> ignoreIfZeroBits3 = new List<int>();
            // A null bit order here, unlike the explicit MSBFirst on the label, leaves these 2
            // bits in the bus order set by BusBitOrder.
            IProtocolPacketField sDIField = new ProtocolPacketField("Source/Destination Id", 2, null, false, true, unsignedDescriptions3, "", unsignedInterpretations3, "", false, new PacketFieldEndDefinition(useIfPreviousFieldMatchVals3, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, ignoreIfZeroBits3), new PacketFieldVariableLengthRecogniser("", ""), "");
            packetFields.Add(sDIField);


            List<string> unsignedInterpretations4 = new List<string>();
            List<string> unsignedDescriptions4 = new List<string>();
            List<string> useIfPreviousFieldMatchVals4 = new List<string>();
            List<int> ignoreIfZeroBits4 = new List<int>();
            // This is the only field created with that boolean set to true; the other four pass
            // false. Changing the Data length without adjusting another field moves every later
            // field off its bit position.
            IProtocolPacketField data = new ProtocolPacketField("Data", 19, null, false, true, unsignedDescriptions4, "", unsignedInterpretations4, "", true, new PacketFieldEndDefinition(useIfPreviousFieldMatchVals4, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, ignoreIfZeroBits4), new PacketFieldVariableLengthRecogniser("", ""), "");
            packetFields.Add(data);


            List<string> unsignedInterpretations5 = new List<string>();
            List<string> unsignedDescriptions5 = new List<string>();
            List<string> useIfPreviousFieldMatchVals5 = new List<string>();
            List<int> ignoreIfZeroBits5 = new List<int>();
            IProtocolPacketField ssiMask = new ProtocolPacketField("Sign/Status Matrix", 2, null, false, true, unsignedDescriptions5, "", unsignedInterpretations5, "", false, new PacketFieldEndDefinition(useIfPreviousFieldMatchVals5, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, ignoreIfZeroBits5), new PacketFieldVariableLengthRecogniser("", ""), "");
            packetFields.Add(ssiMask);

            List<string> unsignedInterpretations6 = new List<string>();
            List<string> unsignedDescriptions6 = new List<string>();
            List<string> useIfPreviousFieldMatchVals6 = new List<string>();
            List<int> ignoreIfZeroBits6 = new List<int>();
            // The single final bit, bit 32 of the word. IsValid returns null, so this value is
            // only displayed and is never checked against the other 31 bits.
            IProtocolPacketField parity = new ProtocolPacketField("Parity", 1, null, false, true, unsignedDescriptions6, "", unsignedInterpretations6, "", false, new PacketFieldEndDefinition(useIfPreviousFieldMatchVals6, -1, false), new PacketFieldInterspaceDefinition(-1, -1, -1), new PacketFieldIgnoreBitsDefinition(-1, ignoreIfZeroBits6), new PacketFieldVariableLengthRecogniser("", ""), "");
            packetFields.Add(parity);
        }


        // This is an empty list for unknown packet names, and never null.
        return packetFields;
    }

    /// <summary>
    /// Protocol plugins can have packets with dynamic lengths defined by the value of 
    /// another field within the packet - eg a length field.  This is the function 
    /// to report the packet length (in bits) given a packet type and a decoded field.
    /// For example if you specify that a packet has a length field, then GarraRio will call
    /// this to retrieve the length as soon as it has decoded the batch of bits representing 
    /// the length field.
    /// </summary>
    /// <param name="refFieldName">The name of the packet as returned by PacketTypes.</param>
    /// <param name="refField">A particular decoded protocol field - this is one of the fields defined in GetPacketFields.</param>
    /// <returns>The packet length (in bits) or 0 if the value of the length field is invalid.</returns>
    override public int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
    {
        // Always zero, since no field sets a variable length (every field's recogniser is empty)
        // and this is never consulted for a real length.
        return 0;
    }
    #endregion

    #region Ancilliary functions called but not crucial to the decoding

    /// <summary>
    /// This is called prior to any other function as an initialize - the second one if this class itself has a constructor
    /// </summary>
    override public void Initialize()
    {
    }

    /// <summary>
    /// This tells the plugin the new settings and requests that it refreshes its own settings with the same info - 
    /// this gets called if the user changes the settings on GarraRio.
    /// </summary>
    /// <param name="bitsInverted">Specifies whether the bit values should be inverted.</param>
    override public void UpdateSettings(bool bitsInverted)
    {
    }

    /// <summary>
    /// This is called when GarraRio wants to know custom settings that must appear on the settings panel.  
    /// Custom Settings do not have to be added to this protocol plugin as they are optional.
    /// </summary>
    /// <returns>The list of additional settings or null.</returns>
    override public Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        // Null indicates there are no custom settings, so UpdateAdditionalSetting below is never
        // given an id to act on.
        return null;
    }


    /// <summary>
    /// If custom settings are used, at the discretion of the plugin writer, they are applied on plugin
    /// initialization and this is called if the value is changed at a later stage.
    /// </summary>
    /// <param name="refId">The name of the additional setting.</param>
    /// <param name="newValueIndex">The index of the new value in the list of possible values</param>
    override public void UpdateAdditionalSetting(string refId, int newValueIndex)
    {
    }

    /// <summary>
    /// This is used to validate a packet - it should only return results for packets with decoded fields.
    /// </summary>
    /// <param name="packetId"></param>
    /// <param name="errorId"></param>
    /// <param name="bytes">A dictionary of the fields that have been decoded by the protocol plugin.</param>
    /// <returns>Always null, as no validation is performed.</returns>
    override public Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
        // A null result means no validation result is reported for any packet, including words
        // whose parity bit does not match.
        return null;
    }
    #endregion
}
