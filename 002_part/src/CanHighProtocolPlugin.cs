using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class CanHighProtocolPlugin : BaseProtocolPlugin
{
    //The crc sequence for the High CAN plugin
    private string crcSequence = "100110011010001";

    //Bit patterns of each DLC value
    private string dlc0String;
    private string dlc1String;
    private string dlc2String;
    private string dlc3String;
    private string dlc4String;
    private string dlc5String;
    private string dlc6String;
    private string dlc7String;
    private string dlc8String;
    private string dlc9String;
    private string dlc10String;
    private string dlc11String;
    private string dlc12String;
    private string dlc13String;
    private string dlc14String;
    private string dlc15String;

    //Indicates Whether a bit has been inverted
    private bool inverted = true;

    //Characters that stand for a logical one and a logical zero
    private char one = '0';
    /// <summary>
    /// These two characters are reassigned in UpdateSettings. Every bit comparison in this class
    /// goes through them and never through literal '0' or '1', with the sole exception of the
    /// single-argument XOR.
    /// </summary>
    private char zero = '1';

    /// <summary>
    /// Gets the protocol name
    /// </summary>
    public override string Protocol
    {
        get { return "CAN High"; }
    }

    /// <summary>
    /// Gets the base baud rate to be used for this protocol
    /// </summary>
    /// <remarks>
    /// <para>
    /// The baud rate stated here acts as the base rate for the protocol and may not necessarily be
    /// the rate the protocol is decoded at by default unless the useDefaultAsActual flag is set to true.
    /// </para>
    /// <para>
    /// The specified baud rate is used as a means of providing the user with a selection of baud rates
    /// to decode at which are multiples in the range of +/- 33% above or below the base rate.
    /// </para>
    /// <para>
    /// The plugin should specify the minimum and maximum values for the protocol, however the
    /// plugin should place sensible bounds based on the processing power of the machine the
    /// software is running on.
    /// </para>
    /// <para>
    /// Lower bounds should not be set below 50, and upper bounds should be clipped to 10 MHz.
    /// </para>
    /// </remarks>
    public override IProtocolBaudRate BaudRate
    {
        // The base rate is 500000 baud. Per the remarks above, the third argument makes this the
        // rate used for decoding by default.
        get { return new ProtocolBaudRate(0, 500000, true); }
    }

    /// <summary>
    /// Gets the bit encoding of the protocol
    /// </summary>
    public override IProtocolBitEncoding BitEncoding
    {
        // NRZ coding means a bit's level holds for the whole bit time.
        get { return new ProtocolBitEncoding(SerialBitEncoding.AsyncNRZ); }
    }

    public override IProtocolInvertPacketSettings InvertPacketBits
    {
        get
        {
            // Packet bits are flagged as inverted. The polarity actually used for the comparisons
            // is whatever UpdateSettings last received.
            return new ProtocolInvertPacketSettings(true);
        }
    }

    /// <summary>
    /// Gets the bit-stuffing definition
    /// </summary>
    /// <remarks>
    /// <para>
    /// Bit stuffing describes places where the scope should leave a short gap
    /// between two bits with the same level.
    /// </para>
    /// <para>
    /// If bit stuffing is not required 'null' should be returned.
    /// </para>
    /// </remarks>
    public override IProtocolBitStuffingDefinition BitStuffing
    {
        // These values match the CAN rule that one stuff bit follows five bits of equal level. The
        // fields here are defined on the de-stuffed bits, so IsValid and GetCRC never see stuff
        // bits.
        get { return new ProtocolBitStuffingDefinition(5, 1, true); }
    }

    /// <summary>
    /// Gets the channels used by the protocol
    /// </summary>
    /// <remarks>
    /// Specify one channel per element in the Dictionary. The Key specifies the
    /// index of the channel and is zero based. The Value contains the name of the
    /// channel. The GetChannelDetails method will be called for each channel in the dictionary.
    /// </remarks>
    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            Dictionary<int, IProtocolChannelDefinition> definition = new Dictionary<int, IProtocolChannelDefinition>();
            // The threshold is set at 2.7 V on the single data channel.
            definition.Add(0, new ProtocolChannelDefinition("Data", false, 2.7f, float.NaN));
            return definition;
        }
    }

    /// <summary>
    /// Gets the definitions for each of the packet start conditions.
    /// </summary>
    /// <remarks>
    /// <para>
    /// The type of packet start condition is defined by the structure
    /// that is returned, each condition type has a screen which the
    /// user can enter and change the parameters.
    /// </para>
    /// <para>
    /// There are three types of start conditions:
    /// <list type="table">
    /// <listheader><term>Name</term><description>Description</description></listheader>
    /// <item><term>PacketChannelLevelCondition</term><description>This wait triggers when the signal level matches the stated level.
    /// The user is specified whether the level should be high or low and may additionally specify the duration of the condition.</description></item>
    /// <item><term>PacketSignalEdgeCondition</term><description>This condition triggers on a specified edge of the signal,
    /// the user may choose rising, falling or either edge.</description></item>
    /// <item><term>PacketFindPatternCondition</term><description>This condition allows the user to define a parallel signal pattern,
    /// the scope will then wait until a transition of the signal occurs such that the pattern becomes valid.
    /// If the transition leaves the signal in an invalid state, this condition will not trigger.
    /// Also, unexplained transitions that cause the signal to become invalid will be ignored. Only the first
    /// transition that results in a valid signal state is important.</description></item>
    /// </list>
    /// </para>
    /// <para>
    /// The Dictionary key specifies the index of the condition, and is zero-base.
    /// When more than one condition is specified, the condition should be performed
    /// in the specified order.
    /// </para>
    /// </remarks>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> definition = new Dictionary<int, IPacketCondition>();
            // A frame starts with the falling edge of its start-of-frame bit. That edge must land
            // exactly on the first bit for the field widths below to line up.
            PacketSignalEdgeCondition startCondition = new PacketSignalEdgeCondition(SignalEdge.Falling, null);
            definition.Add(0, startCondition);
            return definition;
        }
    }

    /// <summary>
    /// Gets a list of packet types that may occur on the bus
    /// </summary>
    /// <remarks>
    /// Optional. Packet types are shown in the filters dialog. Override PacketTypes and add
    /// a list of all packet types that may occur on the bus. If this is not overridden the
    /// filter function may not be available to the user.
    /// </remarks>
    public override List<string> PacketTypes
    {
        get
        {
            List<string> types = new List<string>();
            types.Add("Data");
            types.Add("Extended Data");
            types.Add("Remote");
            return types;
        }
    }

    /// <summary>
    /// Gets a list of packets types that should be used when decoding after the decoding point
    /// when a start condition occurs.
    /// </summary>
    /// <remarks>
    /// Optional. When a start condition occurs, the scope must decode a packet type exactly from
    /// the moment that the start condition occurs. When this event handler is called it should
    /// return a list of packets that should be used to decode when a start condition occurs.
    /// Normally, this will include all packets, however some protocols may require specific
    /// packets to be used. If this is not overriden all packet types will be decoded at a start condition.
    /// </remarks>
    public override List<string> PacketsFollowingStartCondition
    {
        get
        {
            List<string> list = new List<string>();
            // Remote is tried first: its IDE and RTR recognisers are the narrower match.
            list.Add("Remote");
            list.Add("Data");
            list.Add("Extended Data");
            return list;
        }
    }


    /// <summary>
    /// The columns that should appear in the table view.
    /// </summary>
    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            Dictionary<string, IProtocolTableColumn> columns = new Dictionary<string, IProtocolTableColumn>();
            columns.Add("SOF", new ProtocolTableColumn(SerialDisplayFormat.Binary, false));
            // Only the 11-bit base ID is shown here. The 18 extended bits go to the "ID EXT"
            // field, which has no column of its own.
            columns.Add("ID", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            columns.Add("RTR", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("SRR", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("IDE", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("R0", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("R1", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("DLC", new ProtocolTableColumn(SerialDisplayFormat.Decimal, true));
            columns.Add("Data bytes", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            columns.Add("CRC Sequence", new ProtocolTableColumn(SerialDisplayFormat.Hexadecimal, true));
            columns.Add("CRC Delimiter", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("ACK Slot", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("ACK Delimiter", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            return columns;
        }
    }

    /// <summary>
    /// Gets the packet fields for a given packet type.
    /// </summary>
    /// <remarks>
    /// The method should return a list of packet field definitions. Started
    /// will contain the name of the packet type to provide field definitions
    /// for. The method should return field definitions in the correct order
    /// as shown in the protocol packet definition. 
    /// </remarks>
    /// <param name="packetName">The name of the packet</param>
    /// <returns>A list of packet field definitions</returns>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        if (packetName == "Data")
        {
            List<IProtocolPacketField> fields = new List<IProtocolPacketField>();
            // Fields must stay in wire order, because each field's width decides where the next
            // one starts. A wrong width shifts everything after it.
            fields.Add(new ProtocolPacketField("SOF", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ID", 11, null, true, true, null, null, null, null, true,  null, null, null, null, null));
            fields.Add(new ProtocolPacketField("RTR", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            List<string> validIDE = new List<string>();
            validIDE.Add("1");
            // The accepted IDE value is compared as a raw wire character (CAN_H high, dominant, is
            // "1"). Data and Remote frames accept "1", Extended Data frames "0"; Remote also needs
            // a recessive RTR.
            fields.Add(new ProtocolPacketField("IDE", 1, null, true, false, validIDE, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R0", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("DLC", 4, null, true, true, null, null, null, null, false, null, null, null, null, null));
            // A length of -1 together with the reference "DLC" makes the width come from
            // GetPacketFieldLength, which returns 0 to 64 bits.
            fields.Add(new ProtocolPacketField("Data bytes", -1, null, true, true, null, "DLC", null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Sequence", 15, null, true, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Delimiter", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            // The ACK fields and EOF pass false in the fourth argument, unlike the fields before
            // them. The CRC in IsValid only uses fields up to and including Data bytes.
            fields.Add(new ProtocolPacketField("ACK Slot", 1, null, false, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK Delimiter", 1, null, false, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("EOF", 7, null, false, false, null, null, null, null, false, null, null, null, null, null));
            return fields;
        }
        else if (packetName == "Extended Data")
        {
            List<IProtocolPacketField> fields = new List<IProtocolPacketField>();
            fields.Add(new ProtocolPacketField("SOF", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ID", 11, null, true, true, null, null, null, null, true, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("SRR", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            List<string> validIDE = new List<string>();
            validIDE.Add("0");
            fields.Add(new ProtocolPacketField("IDE", 1, null, true, false, validIDE, null, null, null, false, null, null, null, null, null));
            // This 18-bit field names "ID" as its related field, so the two are associated as one
            // identifier.
            fields.Add(new ProtocolPacketField("ID EXT", 18, null, true, false, null, null, null, "ID", false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("RTR", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R1", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R0", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("DLC", 4, null, true, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("Data bytes", -1, null, true, true, null, "DLC", null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Sequence", 15, null, true, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Delimiter", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK Slot", 1, null, false, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK Delimiter", 1, null, false, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("EOF", 7, null, false, false, null, null, null, null, false, null, null, null, null, null));
            return fields;
        }
        else if (packetName == "Remote")
        {
            List<IProtocolPacketField> fields = new List<IProtocolPacketField>();
            fields.Add(new ProtocolPacketField("SOF", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ID", 11, null, true, true, null, null, null, null, true, null, null, null, null, null));
            // A standard remote frame has a recessive RTR ("0" on the wire) and, like a data frame,
            // a dominant IDE ("1" on the wire).
            fields.Add(new ProtocolPacketField("RTR", 1, null, true, false, new List<string>() { "0" }, null, null, null, false, null, null, null, null, null));
            List<string> validIDE = new List<string>();
            validIDE.Add("1");
            fields.Add(new ProtocolPacketField("IDE", 1, null, true, false, validIDE, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("R0", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            // A remote frame carries a DLC but has no Data bytes field, so the CRC follows the DLC
            // directly.
            fields.Add(new ProtocolPacketField("DLC", 4, null, true, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Sequence", 15, null, true, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("CRC Delimiter", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK Slot", 1, null, false, true, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("ACK Delimiter", 1, null, false, false, null, null, null, null, false, null, null, null, null, null));
            fields.Add(new ProtocolPacketField("EOF", 7, null, false, false, null, null, null, null, false, null, null, null, null, null));
            return fields;
        }
        else
        {
            // An unknown packet name gives an empty field list rather than null.
            return new List<IProtocolPacketField>();
        }
    }

    /// <summary>
    /// Called for fields declared with length -1 that name a reference field, here only "Data
    /// bytes", which points at "DLC". The return value is the data length in bits, not bytes.
    /// </summary>
    public override int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
    {
        // A missing name, a missing field or an empty decoded value gives a zero-length data field
        // rather than an exception.
        if (string.IsNullOrEmpty(refFieldName) || refField == null || string.IsNullOrEmpty(refField.Changed))
            return 0;
        // The dlc strings stay null until UpdateSettings has run. Before that no non-empty code
        // can match them, so every frame gets a zero-length data field.
        if (refFieldName == "DLC")
        {
            // Each code maps to eight bits per byte. For example, four bits matching dlc3String
            // give 3 * 8 = 24 bits.
            if (refField.Changed == dlc0String)
                return 0;
            else if(refField.Changed == dlc1String)
                return 8;
            else if(refField.Changed == dlc2String)
                return 16;
            else if(refField.Changed == dlc3String)
                return 24;
            else if (refField.Changed == dlc4String)
                return 32;
            else if (refField.Changed == dlc5String)
                return 40;
            else if (refField.Changed == dlc6String)
                return 48;
            else if (refField.Changed == dlc7String)
                return 56;
            else if (refField.Changed == dlc8String || refField.Changed == dlc9String)
                return 64;
            else if (refField.Changed == dlc10String || refField.Changed == dlc11String ||
                refField.Changed == dlc12String || refField.Changed == dlc13String)
                return 64;
            else if (refField.Changed == dlc14String || refField.Changed == dlc15String)
                return 64;
        }
        // Any other reference field name, or a code that matches none of the patterns, also gives
        // zero bits.
        return 0;
    }

    /// <summary>
    /// Updates the internal settings of the plugin to indicate whether packet bits are normal or inverted.
    /// </summary>
    /// <param name="bitsInverted">
    /// True if bits are inverted, false if bits have their normal polarity.
    /// </param>
    public override void UpdateSettings(bool bitsInverted)
    {
        // This rebuilds every polarity-dependent value. IsValid, GetCRC and GetPacketFieldLength
        // all compare against one, zero and the dlc strings, so they follow whatever polarity was
        // set here last. The bits arrive as line levels: inverted (CAN_H, dominant high) a logical
        // one is '0', as the field initialisers above have it; not inverted it is '1'.
        this.inverted = bitsInverted;

        if (inverted)
        {
            one = '0';
            zero = '1';
        }
        else
        {
            one = '1';
            zero = '0';
        }

        // The patterns are written most significant bit first in the current polarity. When one is
        // '1', dlc5String is "0101". When one is '0', it is "1010".
        dlc0String = new string(new char[4] { zero, zero, zero, zero });
        dlc1String = new string(new char[4] { zero, zero, zero, one });
        dlc2String = new string(new char[4] { zero, zero, one, zero });
        dlc3String = new string(new char[4] { zero, zero, one, one });
        dlc4String = new string(new char[4] { zero, one, zero, zero });
        dlc5String = new string(new char[4] { zero, one, zero, one });
        dlc6String = new string(new char[4] { zero, one, one, zero });
        dlc7String = new string(new char[4] { zero, one, one, one });
        dlc8String = new string(new char[4] { one, zero, zero, zero });
        dlc9String = new string(new char[4] { one, zero, zero, one });
        dlc10String = new string(new char[4] { one, zero, one, zero });
        dlc11String = new string(new char[4] { one, zero, one, one });
        dlc12String = new string(new char[4] { one, one, zero, zero });
        dlc13String = new string(new char[4] { one, one, zero, one });
        dlc14String = new string(new char[4] { one, one, one, zero });
        dlc15String = new string(new char[4] { one, one, one, one });
    }

    /// <summary>
    /// Called by the scope to determine whether or not a valid packet has been decoded.
    /// </summary>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId,
        Dictionary<string, IProtocolDecodedField> bytes)
    {
        // The decoded fields are concatenated here in the fixed order SOF, ID, RTR, SRR, IDE, R0,
        // R1, DLC, ID EXT, Data bytes. That is the wire order of standard frames only, so GetCRC
        // runs over the fields in the order of the frame's own field list (see below).
        StringBuilder lastDeStuffedPacket = new StringBuilder();
        if (bytes.ContainsKey("SOF") && !string.IsNullOrEmpty(bytes["SOF"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["SOF"].Changed);
            // Only the first character is checked. The start of frame must read as zero in the
            // current polarity.
            if (bytes["SOF"].Changed[0] != zero)
            {
                if (bytes.ContainsKey(errorId))
                    bytes[errorId].Changed = "Error: Invalid SOF";
                // Checks run in frame order and stop at the first failure. A frame with a bad SOF
                // is never CRC-checked, and only one error text is ever written.
                return bytes;
            }
        }
        if (bytes.ContainsKey("ID") && !string.IsNullOrEmpty(bytes["ID"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["ID"].Changed);
            // Test for invalid Arbitration ID field
            int numOnes = 0;
            // This counts the leading ones up to the first zero. Characters that are neither one
            // nor zero are skipped without stopping the count.
            foreach (char bit in bytes["ID"].Changed)
            {
                if (bit == one)
                    numOnes++;
                else if (bit == zero)
                    break;
            }
            // Only exactly seven leading ones is rejected. For "11111110010" the count is 7 and
            // the frame fails. For "11111111111" the count is 11 and the frame passes this test.
            if (numOnes == 7)
            {
                if (bytes.ContainsKey(errorId))
                    bytes[errorId].Changed = "Error: Invalid Arbitration ID";
                return bytes;
            }
        }
        if (bytes.ContainsKey("RTR") && !string.IsNullOrEmpty(bytes["RTR"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["RTR"].Changed);
        }
        if (bytes.ContainsKey("SRR") && !string.IsNullOrEmpty(bytes["SRR"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["SRR"].Changed);
        }
        if (bytes.ContainsKey("IDE") && !string.IsNullOrEmpty(bytes["IDE"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["IDE"].Changed);
        }
        if (bytes.ContainsKey("R0") && !string.IsNullOrEmpty(bytes["R0"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["R0"].Changed);
        }
        if (bytes.ContainsKey("R1") && !string.IsNullOrEmpty(bytes["R1"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["R1"].Changed);
        }
        if (bytes.ContainsKey("DLC") && !string.IsNullOrEmpty(bytes["DLC"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["DLC"].Changed);
        }
        if (bytes.ContainsKey("ID EXT") && !string.IsNullOrEmpty(bytes["ID EXT"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["ID EXT"].Changed);
        }
        if (bytes.ContainsKey("Data bytes") && !string.IsNullOrEmpty(bytes["Data bytes"].Changed))
        {
            lastDeStuffedPacket.Append(bytes["Data bytes"].Changed);
        }
        if (bytes.ContainsKey("CRC Sequence") && !string.IsNullOrEmpty(bytes["CRC Sequence"].Changed))
        {
            string sentCrc = bytes["CRC Sequence"].Changed;
            // The CRC covers SOF up to the Data bytes in wire order, which for an extended frame
            // is SOF ID SRR IDE ID-EXT RTR R1 R0 DLC Data; absent or empty fields add nothing.
            lastDeStuffedPacket.Clear();
            foreach (IProtocolPacketField field in GetPacketFields(bytes.ContainsKey("ID EXT") ? "Extended Data" : "Data"))
            {
                if (field.FieldName == "CRC Sequence")
                    break;
                if (bytes.ContainsKey(field.FieldName) && !string.IsNullOrEmpty(bytes[field.FieldName].Changed))
                    lastDeStuffedPacket.Append(bytes[field.FieldName].Changed);
            }
            // Calculate the CRC value from the de-stuffed packet
            string calcCrc = GetCRC(lastDeStuffedPacket.ToString());
            // This is a plain string comparison, so the sent field must use the same polarity
            // characters and the same bit order as GetCRC returns. An empty packet makes GetCRC
            // return an empty string, which never equals a non-empty sent CRC and so reports a CRC
            // error.
            if (sentCrc != calcCrc)
            {
                if (bytes.ContainsKey(errorId))
                    bytes[errorId].Changed = "Error: CRC";
                return bytes;
            }
        }
        // Test for invalid CRC Delimiter
        if (bytes.ContainsKey("CRC Delimiter") && !string.IsNullOrEmpty(bytes["CRC Delimiter"].Changed) &&
            bytes["CRC Delimiter"].Changed[0] != one)
        {
            if (bytes.ContainsKey(errorId))
                bytes[errorId].Changed = "Error: Invalid CRC Delimiter bit";
            return bytes;
        }
        // Test for ACK bit
        if (bytes.ContainsKey("ACK Slot") && !string.IsNullOrEmpty(bytes["ACK Slot"].Changed) &&
            (bytes["ACK Slot"].Changed[0] != zero))
        {
            if (bytes.ContainsKey(errorId))
                bytes[errorId].Changed = "Error: No Acknowledge";
            return bytes;
        }
        // Test for invalid ACK Delimiter
        if (bytes.ContainsKey("ACK Delimiter") && !string.IsNullOrEmpty(bytes["ACK Delimiter"].Changed) &&
            bytes["ACK Delimiter"].Changed[0] != one)
        {
            if (bytes.ContainsKey(errorId))
                bytes[errorId].Changed = "Error: Invalid ACK Delimiter bit";
            return bytes;
        }
        // Test for invalid EOF bits (exactly 7 bits must be ones).
        if (bytes.ContainsKey("EOF") && !string.IsNullOrEmpty(bytes["EOF"].Changed))
        {
            int numEOFBits = 0;
            // This counts ones anywhere in the field rather than requiring a contiguous run. Any
            // field holding exactly seven ones passes, and an empty EOF skips this check entirely.
            for (int i = 0; i < bytes["EOF"].Changed.Length; i++)
            {
                if (bytes["EOF"].Changed[i] == one)
                    numEOFBits++;
            }
            if (numEOFBits != 7)
            {
                if (bytes.ContainsKey(errorId))
                    bytes[errorId].Changed = "Error: Invalid EOF";
                return bytes;
            }
        }
        // When no check fails, the dictionary is returned unchanged. Errors are only reported if
        // errorId exists among the keys; otherwise the method returns early without writing any
        // text.
        return bytes;
    }

    //
    // CRC calculation
    // From: http://www.can-cia.org/index.php?id=660
    // 
    // CRC Calculation description:
    // Return a CRC sequence as per the CAN protocol, using the method described
    // above.  The input will be a binary string of bits (this can be padded on
    // input with 0s if required). 
    //
    // E.G:
    // "00000001111111" -> "010001010000110"
    string GetCRC(string inString)
    {
        // An empty input returns the empty string rather than the CRC of an all-zero register.
        if (string.IsNullOrEmpty(inString))
            return string.Empty;
        // Size of the crc "packet", should be 15 for CAN, but implemented in
        // case of need for other values.
        int packetSize = 15;
        string retVal = string.Empty;
        // Temporary packet to hold the crc and input.
        char[] tmpPacket = new char[packetSize];
        char c;
        // The register starts all zero in the current polarity.
        for (int nn = 0; nn < packetSize; nn++)
            tmpPacket[nn] = zero;
        // Loop over all the input bits.
        for (int i = 0; i < inString.Length; i++)
        {
            // XOR the packet MSB with the current input.
            c = XOR(inString[i], tmpPacket[packetSize - 1], one);
            // Shift all the bits down in the packet.
            for (int j = packetSize - 1; j >= 1; j--)
                tmpPacket[j] = tmpPacket[j - 1];
            // Fill in the remaining bit with zero (LSB).
            tmpPacket[0] = zero;
            // If the XOR'ing was a 1, then XOR 15bits of polynomial (X15...0)
            // with the CRC packet, leaving the existing crc MSB (X15).
            if (c == one)
            {
                // crcSequence[j] is XORed into register position j. The polynomial string
                // therefore lists its bits from the lowest position upward; its '1' and '0' are
                // first turned into the current polarity characters, so the XOR holds either way.
                for (int j = 0; j < packetSize; j++)
                    tmpPacket[j] = XOR(tmpPacket[j], crcSequence[j] == '1' ? one : zero, one);
            }
        }
        // Convert the CRC packet to a string.
        StringBuilder tmpSb = new StringBuilder();
        // The register is read from index 0 upward, so this string holds the least significant bit
        // first.
        for (int i = 0; i < packetSize; i++)
            tmpSb.Append(tmpPacket[i]);
        // CRC is calculated from MSB to LSB: need to reverse.
        retVal = Reverse(tmpSb.ToString());
        return retVal;
    }    
    /// <summary>
    /// Truth Table for XOR:
    /// XOR GATE RETURN is equal to one when any of the two inputs is one, but not both.
    /// zero XOR zero=zero
    /// zero XOR one=one
    /// one XOR zero=one
    /// one XOR one=zero
    /// </summary>
    /// <param name="input1"></param>
    /// <param name="input2"></param>
    /// <returns></returns>
    char XOR(char input1, char input2, char output)
    {
        // This returns output when the inputs differ and the inverse of output when they match.
        // With output set to one, the result is correct in either polarity. If output is neither
        // '0' nor '1', both branches return the same character.
        if (input1 != input2)
            return output;
        else
            return XOR(output);
    }
    /// <summary>
    /// Reverse the order of the characters in the sting
    /// </summary>
    /// <param name="stringReverse">The string to be reversed</param>
    /// <returns></returns> 
    string Reverse(string stringReverse)
    {
        StringBuilder reversedString = new StringBuilder();

        // Example: "abc" becomes "cba". An empty string gives an empty string.
        for (int i = (stringReverse.Length - 1); i >= 0; i--)
            reversedString.Append(stringReverse[i]);
        return reversedString.ToString();
    }
    /// <summary>
    /// Invert the input character (One to Zero) or (Zero to One)  
    /// </summary>
    /// <param name="input"></param>
    /// <returns></returns>  
    char XOR(char input)
    {
        // Characters other than '0' and '1' pass through unchanged, so the other XOR overload does
        // not act as a true XOR for them.
        if (input == '1')
            return '0';
        else if (input == '0')
            return '1';
        else
            return input;
    }
}
