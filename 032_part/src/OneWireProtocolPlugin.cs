using System;
using System.Collections.Generic;

using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;


/// <summary>
/// 1-Wire serial decoding plugin
/// Complete references for 1-Wire standard: http://www.maxim-ic.com/app-notes/index.mvp/id/1796
/// </summary>
public class OneWireProtocolPlugin : BaseProtocolPlugin
{
    #region Properties

    /// <summary>
    /// Gets the decoded protocol string - 1-Wire
    /// </summary>
    public override string Protocol
    {
        get
        {
            // This string is the protocol name the decoder is listed under, so changing it renames
            // the decoder.
            return "1-Wire [BETA]";
        }
    }

    /// <summary>
    /// Gets the 1-Wire datarate without specifying any value
    /// </summary>
    public override IProtocolBaudRate BaudRate
    {
        get
        {
            // A zero rate with NaN means no baud rate is set. Bit timing comes from the fixed
            // edge-relative times in BitTransformations instead.
            return new ProtocolBaudRate(0, float.NaN, false);
        }
    }

    /// <summary>
    /// Gets the bit order i.e. least significant bit
    /// </summary>
    public override IProtocolBusBitOrder BusBitOrder
    {
        get
        {
            // 1-Wire sends each byte least significant bit first. Changing this reverses the bits
            // in every decoded field.
            return new ProtocolBusBitOrder(SerialBitOrder.LsbFirst, "SerialDecoding.Tag_BusBitOrder");
        }
    }

    /// <summary>
    /// Gets the bit encoding i.e. physical layer - open drain
    /// </summary>
    public override IProtocolBitEncoding BitEncoding
    {
        get
        {
            // Open drain means the line idles high and is only driven low, which is why bit timing
            // is measured from falling edges.
            return new ProtocolBitEncoding(SerialBitEncoding.OpenDrain);
        }
    }

    /// <summary>
    /// Gets the bit transformation i.e. mark and space bit transformation
    /// </summary>
    public override IProtocolBitEncodingTransformation BitTransformations
    {
        get
        {
            // Threshold (between Mark and Space) is at 20us from the falling edge of the start bit.
            return new ProtocolBitTransformation(SignalEdge.Falling, 0, 55e-6f, 20e-6f, 65e-6f);
        }
    }

    /// <summary>
    /// Gets the invert packet bit property. i.e. no inversion of packets
    /// </summary>
    public override IProtocolInvertPacketSettings InvertPacketBits
    {
        get
        {
            return new ProtocolInvertPacketSettings(false, "");
        }
    }

    /// <summary>
    /// Gets bit-stuffing property. Not applicable for 1-wire.
    /// </summary>
    public override IProtocolBitStuffingDefinition BitStuffing
    {
        get
        {
            // Null means no bit stuffing is applied.
            return null;
        }
    }

    /// <summary>
    /// Gets the channel details i.e. channel label, whether mandatory or optional, default value and description. 
    /// 1 measurement type - Data.
    /// </summary>
    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            Dictionary<int, IProtocolChannelDefinition> channelDetails = new Dictionary<int, IProtocolChannelDefinition>();
            // The data channel is marked not mandatory and has no default threshold (NaN), so the
            // threshold is left to the channel settings.
            ProtocolChannelDefinition dataDefinition = new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN);
            channelDetails.Add(0, dataDefinition);
            return channelDetails;
        }
    }

    /// <summary>
    /// Gets the reference channel i.e. no reference channel.
    /// </summary>
    public override IProtocolReferenceChannelDefinition ReferenceChannelDefinition
    {
        get
        {
            // no reference channel
            return null;
        }
    }

    /// <summary>
    /// Gets the bit validity condition. 
    /// No condition, as it is not required.
    /// </summary>
    public override Dictionary<int, IPacketCondition> BitValidConditions
    {
        get
        {
            // no condition for bit values; therefore only return an empty collection of conditions
            Dictionary<int, IPacketCondition> bitConditions = new Dictionary<int, IPacketCondition>();
            // An empty collection means every sampled bit is accepted.
            return bitConditions;
        }
    }

    /// <summary>
    /// Gets the start condition for packets i.e. low level on data lasting 400us to 500us.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> startConditions = new Dictionary<int, IPacketCondition>();

            // start of a packet; low level on data lasting 400us to 500us
            PacketSignalLevelCondition startCondition = new PacketSignalLevelCondition(SignalLevel.Low, 400e-6f, 500e-6f, null);
            startConditions.Add(0, startCondition);

            return startConditions;
        }
    }

    /// <summary>
    /// Gets the end condition for packets. 
    /// No end condition.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketEndConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> endConditions = new Dictionary<int, IPacketCondition>();
            // The packet ends after its fixed 72 bits, so no end condition is needed.
            return endConditions;
        }
    }

    /// <summary>
    /// Gets whether the bit value is valid at start condition
    /// </summary>
    public override bool IsBitValidAtStartCondition
    {
        get
        {
            // The bit right at the start condition is treated as valid.
            return true;
        }
    }

    /// <summary>
    /// Gets the protocol packet length
    /// </summary>
    public override IProtocolPacketLengthRecogniser PacketLength
    {
        get
        {
            // No length recogniser is supplied, so packet length comes only from the fixed field
            // widths in GetPacketFields.
            return null;
        }
    }

    /// <summary>
    /// Gets packet start condition
    /// </summary>
    public override bool ShowStartCondition
    {
        get
        {
            // The reset pulse is used only to frame packets and is not shown as its own entry.
            return false;
        }
    }

    /// <summary>
    /// Gets packet end condition
    /// </summary>
    public override bool ShowEndCondition
    {
        get
        {
            return false;
        }
    }

    /// <summary>
    /// Gets number of bits delay after start
    /// </summary>
    public override int NumBitsDelayAfterStart
    {
        get
        {
            // Decoding starts at the first bit after the reset, with no bits skipped.
            return 0;
        }
    }

    /// <summary>
    /// Gets the packet names for 1-wire, currently 1-wire has only one packet - 
    /// the data packet holding the rom command.
    /// </summary>
    public override List<string> PacketTypes
    {
        get
        {
            List<string> packetTypes = new List<string>();

            // data packet holding the rom command. 
            packetTypes.Add("Data");

            return packetTypes;
        }
    }

    /// <summary>
    /// Gets the packets folllowing start conditions. For 1-wire there are none. 
    /// </summary>
    public override List<string> PacketsFollowingStartCondition
    {
        get
        {
            return new List<string>();
        }
    }

    /// <summary> 
    /// Gets the table columns.
    /// Table column would be Command, Family Code, Serial Number and CRC.
    /// </summary>
    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            Dictionary<string, IProtocolTableColumn> tableCols = new Dictionary<string, IProtocolTableColumn>();

            // Each key here must match a field name passed to AddPacketField exactly, or that
            // column has no field to show. Dictionary.Add throws on a duplicate key, so every
            // column name must be unique.
            tableCols.Add("Command", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableCols.Add("Family Code", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableCols.Add("Serial Number", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableCols.Add("CRC", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));

            return tableCols;
        }
    }

    #endregion Properties

    #region ProtocolPluginInterface methods

    /// <summary>
    /// Returns an empty list as 1-wire has only one packet.
    /// Typical  master (micro)---> device(s) on bus  protocol.
    /// Interest to find commands from master (micro) to device.
    /// </summary>
    /// <param name="packetName">The packet identifier</param>
    /// <returns>A list of packet names which may follow the packet</returns>
    public override List<string> GetPossibleNextPacketTypes(string packetName)
    {
        // Each reset begins a new Data packet, so no packet type ever follows another.
        List<string> fieldList = new List<string>();

        // we collect information only about the data packet. 
        return fieldList;
    }

    /// <summary>
    /// Returns the packet fields of the data packet
    /// </summary> 
    /// <param name="packetName">Packet name</param>
    /// <returns>List of packet fields in the packet - 
    ///          Command packet field, family code, serial number and crc</returns>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        // The four widths add up to 8 + 8 + 48 + 8 = 72 bits, a full 9-byte ROM command sequence.
        // The order here sets the order in which bits are taken from the packet, so reordering
        // fields shifts every value after the change.
        List<IProtocolPacketField> fieldList = new List<IProtocolPacketField>();

        // fields associated with the data packet
        if (packetName == "Data")
        {
            // Command packet field
            AddPacketField(fieldList, "Command", 8);
            
            // family code packet field
            AddPacketField(fieldList, "Family Code", 8);
            
            // serial number packet field
            AddPacketField(fieldList, "Serial Number", 48, true);
            
            // CRC field
            AddPacketField(fieldList, "CRC", 8);
        }

        return fieldList;
    }

    /// <summary>
    /// Gets the reference field length. For 1-wire it is pointless method,
    /// as not fields have variable size or difference with reference fields.
    /// </summary>
    /// <param name="refFieldName">The name of the reference field who's length in bits is to be determined</param>
    /// <param name="refField">Reference packet field bits and bytes</param>
    /// <returns>Width of the reference field packet</returns>
    public override int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
    {
        // No field has a length that depends on another field, so zero is always returned.
        return 0;
    }

    #endregion ProtocolPluginInterface methods

    #region BaseProtocolPlugin abstract methods
    /// <summary>
    /// Initialize
    /// </summary>
    public override void Initialize()
    {
    }

    /// <summary>
    /// Updates the settings i.e. input channel settings
    /// </summary>
    /// <param name="bitsInverted"></param>
    public override void UpdateSettings(Boolean bitsInverted)
    {
    }
    /// <summary>
    /// Returns the 1-wire additional settings. None.
    /// </summary>
    /// <returns></returns>
    public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        // We have no additional settings.
        return null;
    }

    /// <summary>
    /// Update additional setting
    /// </summary>
    /// <param name="refId"></param>
    /// <param name="newValueIndex"></param>
    public override void UpdateAdditionalSetting(string refId, int newValueIndex)
    {
    }
    #endregion

    #region Validation

    /// <summary>
    /// Checks whether the received packet has an valid command as defined by 1-Wire standard.
    /// </summary>
    /// <param name="packetId">Packet id</param>
    /// <param name="errorId">Error id</param>
    /// <param name="bytes">Protocol decoded command field</param>
    /// <returns>Decoded 1-wire fields</returns>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
        // Returning null here applies no command check to the decoded fields, whatever the summary
        // above says.
        return null;
    }

    #endregion Validation

    #region Helpers

    /// <summary>
    /// Adds a fixed width packet field to the list of fields
    /// </summary>
    /// <param name="fieldList">List of packet fields to add to</param>
    /// <param name="fieldName">Name of the field</param>
    /// <param name="width">Width of the field in bits</param>
    /// <param name="isMultiByte">Whether the field spans several bytes</param>
    private static void AddPacketField(List<IProtocolPacketField> fieldList, string fieldName, int width, bool isMultiByte = false)
    {
        // Every field is fixed width, so each gets no end condition, interspace, ignored bits or
        // variable-length recogniser; the -1 values and empty lists appear to mean "not used".
        // Only the name, width and multi-byte flag differ from field to field.
        ProtocolPacketField field = new ProtocolPacketField(
            fieldName,
            width,
            null,
            false,
            true,
            new List<string>(),
            "",
            new List<string>(),
            "",
            isMultiByte,
            new PacketFieldEndDefinition(new List<string>(), -1, false),
            new PacketFieldInterspaceDefinition(-1, -1, -1),
            new PacketFieldIgnoreBitsDefinition(-1, new List<int>()),
            new PacketFieldVariableLengthRecogniser("", ""),
            "");
        fieldList.Add(field);
    }

    #endregion Helpers
}
