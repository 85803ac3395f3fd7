/*
 * Decodes I2C from two sampled lines, Data on channel 0 and CLK on channel 1. Bits are taken on
 * rising clock edges, and packets are framed by START and STOP conditions. The packet types, their
 * fields and the allowed order between them describe the bus traffic to the host framework.
 * UpdateSettings builds the reserved 7-bit address patterns from the current bit0/bit1 characters,
 * so it should run before IsValid for those patterns to be matched. IsValid labels reserved
 * addresses, extends the address with the R/W bit according to the display mode, and turns R/W~
 * into words. Initialize fills the mode table that GetAdditionalSettings and
 * UpdateAdditionalSetting use to show and change that mode.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class I2cProtocolDecoder : BaseProtocolPlugin
{
    /// <summary>
    /// Characters that stand for logical 0 and 1 in decoded bit strings. UpdateSettings swaps them
    /// when the bits are inverted, and every pattern and comparison in this class is built from
    /// them.
    /// </summary>
    char bit0 = '0';
    char bit1 = '1';
    /// <summary>
    /// Seven-character patterns compared with the raw Address field in IsValid. They stay unset
    /// until UpdateSettings runs.
    /// </summary>
    private string _genCallAddr;
    private string _cbusAddr;
    private string _Address1;
    private string _Address2;
    private string _Address3;
    private string _Address4;
    private string _Address5;
    private string _Address6;
    private string _Address7;
    private string _Address8;
    private string _Address9;
    private string _Address10;
    private string _Address11;
    private string _Address12;
    private string _Address13;
    private string _Address14;

    /// <summary>
    /// Kept from the last UpdateSettings call. Only bit0 and bit1 are derived from it.
    /// </summary>
    private bool _bitsAreInverted = false;

    /// <summary>
    /// Chooses whether combine7BitAndRWBits appends the R/W bit. Initialize resets it to this same
    /// default.
    /// </summary>
    private I2CAddressingType _addressingMode = I2CAddressingType.BitAddress8;
    /// <summary>
    /// Maps each UI label to a mode. Initialize fills it, and it stays empty until that runs.
    /// </summary>
    private Dictionary<string, I2CAddressingType> _addressingTypes = new Dictionary<string, I2CAddressingType>();

    public override string Protocol => "I2C";


    public override IProtocolBaudRate BaudRate => new ProtocolBaudRate(1, false);


    /// <summary>
    /// Non-return-to-zero, so each clock-sampled level is read directly as one bit.
    /// </summary>
    public override IProtocolBitEncoding BitEncoding => new ProtocolBitEncoding(SerialBitEncoding.NRZ);


    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            var channelDetails = new Dictionary<int, IProtocolChannelDefinition>();

            // These indices are the keys used in the condition dictionaries below, so renumbering
            // here would break them.
            channelDetails.Add(0, new ProtocolChannelDefinition("Data", false, Single.NaN, Single.NaN)); // Data
            channelDetails.Add(1, new ProtocolChannelDefinition("CLK", false, Single.NaN, Single.NaN)); // Clock

            return channelDetails;
        }
    }


    public override IProtocolReferenceChannelDefinition ReferenceChannelDefinition => new ProtocolReferenceChannelDefinition(1, true);


    public override Dictionary<int, IPacketCondition> BitValidConditions
    {
        get
        {
            var bitValidConditions = new Dictionary<int, IPacketCondition>();

            // Data is sampled on each rising CLK edge. The tag string is passed on to the
            // framework as it stands.
            PacketSignalEdgeCondition validOnClock = new PacketSignalEdgeCondition(SignalEdge.Rising, "SerialDecoding.Tag_ClockSamplingEdge");
            bitValidConditions.Add(1, validOnClock);

            return bitValidConditions;
        }
    }


    /// <summary>
    /// The dictionary keys are channel indices from ChannelDetails: 0 is Data and 1 is CLK. A
    /// packet starts on a falling Data edge while CLK is high (the I2C START condition).
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            var startConditions = new Dictionary<int, IPacketCondition>();

            PacketSignalLevelCondition clockMustBeAtHighAtStartOfPacket = new PacketSignalLevelCondition(SignalLevel.High);
            startConditions.Add(1, clockMustBeAtHighAtStartOfPacket);

            PacketSignalEdgeCondition DataMustFallAtStartOfPacket = new PacketSignalEdgeCondition(SignalEdge.Falling);
            startConditions.Add(0, DataMustFallAtStartOfPacket);

            return startConditions;
        }
    }


    /// <summary>
    /// A packet ends on a rising Data edge while CLK is high (the I2C STOP condition), using the same channel keys as the
    /// start condition.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketEndConditions
    {
        get
        {
            var endConditions = new Dictionary<int, IPacketCondition>();

            PacketSignalLevelCondition clockMustBeAtHighAtEndOfPacket = new PacketSignalLevelCondition(SignalLevel.High);
            endConditions.Add(1, clockMustBeAtHighAtEndOfPacket);

            PacketSignalEdgeCondition dataMustRiseAtEndOfPacket = new PacketSignalEdgeCondition(SignalEdge.Rising);
            endConditions.Add(0, dataMustRiseAtEndOfPacket);

            return endConditions;
        }
    }


    public override bool IsBitValidAtStartCondition => false;


    public override bool ShowStartCondition => true;


    public override bool ShowEndCondition => true;


    public override List<string> PacketTypes // The packet names that will show up in the UI
    {
        get
        {
            var packetTypes = new List<string>();

            packetTypes.Add("Address(7)");
            packetTypes.Add("Address(10)");
            packetTypes.Add("Address(Byte)");
            packetTypes.Add("Data");

            return packetTypes;
        }
    }


    /// <summary>
    /// Only an address packet can open a transfer. Address(Byte) is reachable only through
    /// Address(10), via GetPossibleNextPacketTypes.
    /// </summary>
    public override List<string> PacketsFollowingStartCondition => new List<string>() { "Address(7)", "Address(10)" };


    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            var tableColumns = new Dictionary<string, IProtocolTableColumn>();

            tableColumns.Add("Address", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableColumns.Add("Read/Write", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableColumns.Add("Data bytes", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            tableColumns.Add("Acknowledge", new ProtocolTableColumn(SerialDisplayFormat.ASCII, true));
            return tableColumns;
        }
    }


    /// <summary>
    /// A 10-bit transfer runs Address(10) → Address(Byte) → Data → Data…, while a 7-bit one goes
    /// straight from Address(7) to Data. Any unknown name gets an empty list, so nothing may follow
    /// it.
    /// </summary>
    public override List<string> GetPossibleNextPacketTypes(string packetName)
    {
        var possibleNextPackets = new List<string>();

        switch (packetName)
        {
            case "Address(7)":
            case "Address(Byte)":
                possibleNextPackets.Add("Data");
                break;
            case "Address(10)":
                possibleNextPackets.Add("Address(Byte)");
                possibleNextPackets.Add("Data");
                break;
            case "Data":
                // Another data packet following this one
                possibleNextPackets.Add("Data");
                break;
            default:
                break;
        }

        return possibleNextPackets;
    }

    /// <summary>
    /// Every packet type totals nine bits, which is eight payload bits plus ACK. For Address(7)
    /// that is 7 + 1 R/W + 1 ACK. The field names "Address" and "R/W~" are the keys IsValid reads,
    /// and the name lists route R/W~ and ACK into the "Read/Write" and "Acknowledge" table columns.
    /// </summary>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        if (packetName == "Address(7)")
        {
            var fields = new List<IProtocolPacketField>();

            fields.Add(new ProtocolPacketField("Address", 7, null, false, true, null, null, null, null, true, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R/W~", 1, null, false, true, null, null, new List<string>() { "Read/Write" }, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK", 1, null, false, true, null, null, new List<string>() { "Acknowledge" }, null, false, null, null, null, null, null));

            return fields;
        }
        else if (packetName == "Address(10)")
        {
            var fields = new List<IProtocolPacketField>();

            // The first byte of a 10-bit address: 7 bits 11110xx (the top two address bits), then
            // R/W and ACK; the low eight address bits follow as "Address(Byte)".
            fields.Add(new ProtocolPacketField("Address", 7, null, false, true, new List<string>() { "1111000", "1111001", "1111010", "1111011" }, null, null, null, true, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R/W~", 1, null, false, true, null, null, new List<string>() { "Read/Write" }, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK", 1, null, false, true, null, null, new List<string>() { "Acknowledge" }, null, false, null, null, null, null, null));

            return fields;
        }
        else if (packetName == "Address(Byte)")
        {
            var fields = new List<IProtocolPacketField>();

            fields.Add(new ProtocolPacketField("Address", 8, null, false, true, null, null, null, null, true, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK", 1, null, false, true, null, null, new List<string>() { "Acknowledge" }, null, false, null, null, null, null, null));

            return fields;
        }
        else if (packetName == "Data")
        {
            var fields = new List<IProtocolPacketField>();

            fields.Add(new ProtocolPacketField("Data bytes", 8, null, false, true, null, null, null, null, true, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK", 1, null, false, true, null, null, new List<string>() { "Acknowledge" }, null, false, null, null, null, null, null));

            return fields;
        }
        else
        {
            // An unknown packet name yields no fields rather than an error.
            return new List<IProtocolPacketField>();
        }
    }

    /// <summary>
    /// The dictionary is replaced, not cleared, so calling Initialize again does not hit duplicate
    /// keys on Add.
    /// </summary>
    public override void Initialize()
    {
        _addressingMode = I2CAddressingType.BitAddress8;
        _addressingTypes = new Dictionary<string, I2CAddressingType>();

        _addressingTypes.Add("7 Bit Address", I2CAddressingType.BitAddress7);
        _addressingTypes.Add("8 Bit Address + RW", I2CAddressingType.BitAddress8);
        // The base call comes after the mode table is filled.
        base.Initialize();
    }

    /// <summary>
    /// With inversion on, '1' is written for logical 0. The patterns are rebuilt from the swapped
    /// characters so they still match the raw decoded strings. For example, the general-call
    /// pattern is "0000000" normally and "1111111" when inverted.
    /// </summary>
    public override void UpdateSettings(bool bitsInverted)
    {
        _bitsAreInverted = bitsInverted;

        if (_bitsAreInverted)
        {
            bit0 = '1';
            bit1 = '0';
        }
        else
        {
            bit0 = '0';
            bit1 = '1';
        }

        // General call is all logical zeros, and the CBUS pattern differs only in its last bit.
        _genCallAddr = "" + bit0 + bit0 + bit0 + bit0 + bit0 + bit0 + bit0;
        _cbusAddr =    "" + bit0 + bit0 + bit0 + bit0 + bit0 + bit0 + bit1;

        // Logically these are 0000010 and 0000011, then 00001xx for _Address3–_Address6.
        _Address1 = "" + bit0 + bit0 + bit0 + bit0 + bit0 + bit1 + bit0;
        _Address2 = "" + bit0 + bit0 + bit0 + bit0 + bit0 + bit1 + bit1;
        _Address3 = "" + bit0 + bit0 + bit0 + bit0 + bit1 + bit0 + bit0;
        _Address4 = "" + bit0 + bit0 + bit0 + bit0 + bit1 + bit0 + bit1;
        _Address5 = "" + bit0 + bit0 + bit0 + bit0 + bit1 + bit1 + bit0;
        _Address6 = "" + bit0 + bit0 + bit0 + bit0 + bit1 + bit1 + bit1;
        // Logically _Address7–_Address10 are 11111xx and _Address11–_Address14 are 11110xx. The
        // last group is the same prefix that the Address(10) field in GetPacketFields accepts.
        _Address7 = "" + bit1 + bit1 + bit1 + bit1 + bit1 + bit0 + bit0;
        _Address8 = "" + bit1 + bit1 + bit1 + bit1 + bit1 + bit0 + bit1;
        _Address9 = "" + bit1 + bit1 + bit1 + bit1 + bit1 + bit1 + bit0;
        _Address10 = "" + bit1 + bit1 + bit1 + bit1 + bit1 + bit1 + bit1;
        _Address11 = "" + bit1 + bit1 + bit1 + bit1 + bit0 + bit0 + bit0;
        _Address12 = "" + bit1 + bit1 + bit1 + bit1 + bit0 + bit0 + bit1;
        _Address13 = "" + bit1 + bit1 + bit1 + bit1 + bit0 + bit1 + bit0;
        _Address14 = "" + bit1 + bit1 + bit1 + bit1 + bit0 + bit1 + bit1;
    }

    /// <summary>
    /// When the current mode is in the table, the result is just its enum value: 0 for 7-bit, 1 for
    /// 8-bit. With an empty table, as before Initialize, it falls back to 1.
    /// </summary>
    private int getCurrentAddressingModeIndex()
    {
        foreach (KeyValuePair<string, I2CAddressingType> mode in _addressingTypes)
        {
            if (mode.Value == _addressingMode)
            {
                return (int)mode.Value;
            }
            else
            {
                continue;
            }
        }

        return (int)I2CAddressingType.BitAddress8;
    }

    /// <summary>
    /// Only a bare 7-character address is extended, so a 10-bit address or one that has already
    /// been combined passes through unchanged. For example, with "1010000" and rw "1", 8-bit mode
    /// gives "10100001" and 7-bit mode leaves "1010000". An empty rw falls back to bit0.
    /// </summary>
    private string combine7BitAndRWBits(string sevenBit, string rw)
    {
        // A mode with no case here leaves the address unchanged, like BitAddress7.
        switch (_addressingMode)
        {
            case I2CAddressingType.BitAddress7:
                {
                    // In 7-bit mode the address is shown as it is, without the R/W bit.
                    break;
                }
            case I2CAddressingType.BitAddress8:
                {
                    // Only a bare 7-character address is extended, so an 8-character or longer
                    // string is not grown further.
                    if (sevenBit.Length == 7)
                    {
                        if (!string.IsNullOrEmpty(rw))
                        {
                            sevenBit += rw;
                        }
                        else
                        {
                            // An empty R/W is treated as logical 0 and written in the current
                            // encoding, '1' when inverted.
                            sevenBit += bit0;
                        }
                    }

                    break;
                }
        }

        return sevenBit;
    }

    /// <summary>
    /// The order of steps matters. The 7-bit address is compared against the stored 7-character
    /// patterns first, then combined with R/W. The general-call branch and the combining read R/W~
    /// as a raw bit, so R/W~ can only be rewritten to "Read" or "Write" after these steps.
    /// </summary>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
        // This stays empty unless a reserved pattern matches, and an empty description later
        // leaves the packetId field untouched.
        string additionalDescription = string.Empty;

        if (bytes.ContainsKey("Address"))
        {
            // Changed holds the raw bit string here, before combine7BitAndRWBits lengthens it in
            // 8-bit mode.
            if (bytes["Address"].Changed == _genCallAddr)
            {
                // We have a general call address

                if (bytes["R/W~"].Changed == bit0.ToString())
                {
                    additionalDescription = "General Call Address";
                }

                if (bytes["R/W~"].Changed == bit1.ToString())
                {
                    additionalDescription = "Start Byte";
                }
            }
            else if (bytes["Address"].Changed == _cbusAddr)
            {
                additionalDescription = "CBUS address";
            }
            else if (bytes["Address"].Changed == _Address1)
            {
                additionalDescription = "Reserved for Different Bus Format";
            }
            else if (bytes["Address"].Changed == _Address2)
            {
                additionalDescription = "Reserved for future purposes";
            }
            else if (bytes["Address"].Changed == _Address3 || bytes["Address"].Changed == _Address4 || bytes["Address"].Changed == _Address5 || bytes["Address"].Changed == _Address6)
            {
                additionalDescription = "Hs-mode master code";
            }
            else if (bytes["Address"].Changed == _Address7 || bytes["Address"].Changed == _Address8 || bytes["Address"].Changed == _Address9 || bytes["Address"].Changed == _Address10)
            {
                additionalDescription = "Reserved for future purposes";
            }
            else if (bytes["Address"].Changed == _Address11 || bytes["Address"].Changed == _Address12 || bytes["Address"].Changed == _Address13 || bytes["Address"].Changed == _Address14)
            {
                additionalDescription = "10-bit Address";
            }
        }

        if (bytes.ContainsKey("Address") && bytes.ContainsKey("R/W~"))
        {
            // Example in 8-bit mode without inversion: Address "0000000" with R/W "0" becomes
            // "00000000". In 7-bit mode it stays "0000000".
            bytes["Address"].Changed = combine7BitAndRWBits(bytes["Address"].Changed, bytes["R/W~"].Changed);
        }

        if (bytes.ContainsKey("R/W~"))
        {
            // Anything other than bit1 becomes "Write", including an empty value.
            if (bytes["R/W~"].Changed == bit1.ToString())
            {
                bytes["R/W~"].Changed = "Read";
            }
            else
            {
                bytes["R/W~"].Changed = "Write";
            }
        }

        // The label replaces the field whose key equals packetId, so the fields above keep their
        // converted values. For example, address "0000000" with R/W "0" leaves Address combined,
        // R/W~ "Write", and that field "General Call Address".
        if (bytes.ContainsKey(packetId) && !string.IsNullOrEmpty(additionalDescription))
        {
            bytes[packetId].Changed = additionalDescription;
        }

        return bytes;
    }

    /// <summary>
    /// Returns the single "Display Address as" setting, offering the labels from _addressingTypes
    /// keyed by enum value and selecting the current mode.
    /// </summary>
    public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        // This first reverses the dictionary so it can be read properly
        // in the UI.
        var _addressingModeDictionaryReversed = new Dictionary<int, string>();

        foreach (KeyValuePair<string, I2CAddressingType> mode in _addressingTypes)
        {
            // For example, this gives 0 → "7 Bit Address" and 1 → "8 Bit Address + RW".
            _addressingModeDictionaryReversed.Add((int)mode.Value, mode.Key);
        }

        // Next we grab the current value for the addressing mode
        // we want and place that into the list for setting.
        var addressingType = new ProtocolAdditionalSetting("Display Address as", getCurrentAddressingModeIndex(), _addressingModeDictionaryReversed);

        var dict = new Dictionary<string, IProtocolAdditionalSetting>();

        // This key is the refId that UpdateAdditionalSetting switches on.
        dict.Add("AddressingMode", addressingType);

        return dict;
    }

    /// <summary>
    /// Sets the display mode from a UI choice. The mode only affects later IsValid calls, through
    /// combine7BitAndRWBits.
    /// </summary>
    public override void UpdateAdditionalSetting(string refId, int newValueIndex)
    {
        switch (refId)
        {
            case "AddressingMode":
                {
                    foreach(KeyValuePair<string,I2CAddressingType> mode in _addressingTypes)
                    {
                        // The index is compared with the enum value, so an index not in the table,
                        // or an empty table, leaves the mode unchanged.
                        if (newValueIndex == (int)mode.Value)
                        {
                            _addressingMode = mode.Value;
                        }
                    }

                    break;
                }
            default:
                // An unknown refId is ignored.
                break;
        }
    }

    /// <summary>
    /// The numeric values, 0 and 1, are the indices exchanged with the UI setting.
    /// </summary>
    private enum I2CAddressingType
    {
        BitAddress7,
        BitAddress8
    }
}
