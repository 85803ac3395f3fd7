using System;
using System.Collections.Generic;
using System.Collections.Concurrent;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.ProtocolDecoderPlugins;
using Velbebex.GarraRio;

public class FlexRayProtocolDecoder : BaseProtocolPlugin
{
    /// <summary>
    /// Flag to know if the bit mode machine is inverted (high value is 0)
    /// </summary>
    bool bitsInverted;


    /// <summary>
    /// Name of this protocol
    /// </summary>   
    public override string Protocol { get { return "FlexRay"; } }

    /// <summary>
    /// Protocol Encoding speed
    /// </summary>
    public override IProtocolBaudRate BaudRate { get { return new ProtocolBaudRate(0, 10000000f, true); } }

    /// <summary>
    /// Is the protocol coded in bit inverted
    /// </summary>
    public override IProtocolBitEncoding BitEncoding { get { return new ProtocolBitEncoding(SerialBitEncoding.Bit1Rep0); } }

    /// <summary>
    /// Bit stuffing definition of the Flexray protocol
    /// </summary>
    public override IProtocolBitStuffingDefinition BitStuffing { get { return new ProtocolBitStuffingDefinition(8, 2, false); } }


    /// <summary>
    /// List of the details for each channel data
    /// </summary>
    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            var channels = new Dictionary<int, IProtocolChannelDefinition>();

            // Channel 0 is the single input channel. The 2.4 value is passed as its threshold
            // parameter, and NaN leaves the second level unset.
            channels.Add(0, new ProtocolChannelDefinition("Data", false, 2.4f, float.NaN));

          
            return channels;
        }
    }

    /// <summary>
    /// List of packet start defintions with ID
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            var dict = new Dictionary<int, IPacketCondition>();


            // A rising edge on the signal starts each packet, and the condition's ID 0 ties it to
            // the packet types below.
            var condition = new PacketSignalEdgeCondition(SignalEdge.Rising, null);

            dict.Add(0, condition);

            return dict;
        }
    }

    /// <summary>
    /// List of packet types
    /// Note the packet type must match at least one packet start condition (must precede)
    /// </summary>
    public override List<string> PacketTypes { get { var list = new List<string>(); list.Add("Data"); return list; } }

    /// <summary>
    /// "Data" is the only packet that may follow the start condition. It must match an entry in
    /// PacketTypes and the name checked in GetPacketFields.
    /// </summary>
    public override List<string> PacketsFollowingStartCondition
    {
        get {
            var list = new List<string>();

            list.Add("Data");
          
            return list ;
        }
    }

    /// <summary>
    /// These keys must equal the field names in GetPacketFields, or the decoded values will not
    /// land in a column.
    /// </summary>
    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            var list = new Dictionary<string, IProtocolTableColumn>();

            list.Add("TSS", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, false));
            list.Add("FSS", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            list.Add("BSS", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Reserved Bit", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Payload Preamble Indicator", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Null Frame Indicator", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Sync Frame Indicator", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Startup Frame Indicator", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            list.Add("Frame ID", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            list.Add("PayLoad Length", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            list.Add("Header CRC", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Cycle Count", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true));
            list.Add("Payload", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            list.Add("Payload CRC", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));

            list.Add("FES", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            list.Add("DTS", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));

            return list;
        }
    }

    /// <summary>
    /// Get the definition of the fields in a packet
    /// </summary>
    /// <param name="packetName">Name of the packet</param>
    /// <returns>List of all the fields definition in the packet</returns>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        if (packetName == "Data")
        {
            var list = new List<IProtocolPacketField>();

            var preFrameEndList = new List<string>();
            preFrameEndList.Add("1");
           
            // TSS has no fixed width. It runs until the first "1" bit, with 25 as the limit passed
            // to the end definition.
            list.Add(new ProtocolPacketField("TSS", -1, null, false, false, null, null, null, null, false, new PacketFieldEndDefinition(preFrameEndList, 25, false), null, null, null, null));
            list.Add(new ProtocolPacketField("FSS", 1, null, false, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("BSS", 2, null, false, false, null, null, null, null, false, null, null, null, null, null));
           
            list.Add(new ProtocolPacketField("Reserved Bit", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Payload Preamble Indicator", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Null Frame Indicator", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Sync Frame Indicator", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Startup Frame Indicator", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
            // Frame ID is the only field with this flag set.
            list.Add(new ProtocolPacketField("Frame ID", 11, null, true, true, null, null, null, null, true, null, null, null, null, null));
            list.Add(new ProtocolPacketField("PayLoad Length", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
            
            list.Add(new ProtocolPacketField("Header CRC", 11, null, true, true, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Cycle Count", 6, null, true, true, null, null, null, null, false, null, null, null, null, null));
            // A length of -1 together with the "PayLoad Length" reference makes the payload width
            // come from GetPacketFieldLength. The reference field must therefore be listed before
            // this one.
            list.Add(new ProtocolPacketField("Payload", -1, null, true, true, null, "PayLoad Length", null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("Payload CRC", 24, null, true, false, null, null, null, null, false, null, null, null, null, null));
            list.Add(new ProtocolPacketField("FES", 2, null, false, false, null, null, null, null, false, null, null, null, null, null));

            var dtsEndList = new List<string>();
            dtsEndList.Add("1");

            // DTS also has no fixed width and ends on a "1" bit. The end definition here passes -1
            // and true, where TSS passes 25 and false.
            list.Add(new ProtocolPacketField("DTS", -1, null, false, false, null, null, null, null, false, new PacketFieldEndDefinition(dtsEndList, -1, true), null, null, null, null));

            return list;
        }
        
        // An unknown packet name gives an empty field list rather than null.
        return new List<IProtocolPacketField>();
    }

    /// <summary>
    /// Calculate the length of a Packet field defined with variable length
    /// </summary>
    /// <param name="refFieldName">Name of the packet field metioned in the variable of the field we need to calculate the length from</param>
    /// <param name="refField">Decoded value from the refFieldName field</param>
    /// <returns>The calculated length of the field</returns>
    public override int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
    {
        // Returning 0 gives the variable-length field no bits when the reference field is missing
        // or was not decoded.
        if (string.IsNullOrEmpty(refFieldName) || refField == null || string.IsNullOrEmpty(refField.Changed))
        {
            return 0;
        }

        // This name must match exactly, including the capital L, the reference name given to the
        // "Payload" field in GetPacketFields.
        if (refFieldName == "PayLoad Length")
        {
            // The "PayLoad Length" field holds a 7-bit count of 16-bit words, so the binary string
            // is parsed base 2 and turned into bits. For example, "0000101" is 5 words, which is
            // 10 bytes or 80 bits. The largest value, 127, gives 2032 bits.
            int bytelength = Convert.ToInt32(refField.Changed, 2);
            bytelength = 2 * bytelength;  //No. of bytes in payload (16 bit words)
            bytelength = 8 * bytelength; //No. of bits in payload

            return bytelength;
        }

        return 0;
    }

    /// <summary>
    /// Update the settings of the plugins when they are declared in the setting files
    /// </summary>
    /// <param name="bitsInverted">Are bits inverted(high value is 0 bit)</param>
    public override void UpdateSettings(bool bitsInverted)
    {
        this.bitsInverted = bitsInverted;
    }

    /// <summary>
    /// Check if the packet is valid... and return the element valid
    /// </summary>
    /// <param name="packetId">Packet name in the rule</param>
    /// <param name="errorId">Error packet name in the rule</param>
    /// <param name="bytes">List of decoded bytes of the packet</param>
    /// <returns>List of decoded bytes of the packet</returns>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
       
        // Each check returns on its first hit, so the order decides which single label a frame
        // gets. Start-sequence errors win over frame-type labels, and a frame labelled Null, Sync
        // or Startup never reaches the Frame ID or FES checks.
        if (bytes.ContainsKey("TSS") && !string.IsNullOrEmpty(bytes["TSS"].Changed))
        {
            // The TSS field is marked as an error if its decoded bits contain any '1'.
            int firstOne = bytes["TSS"].Changed.IndexOf('1');
            if (firstOne != -1)
            {
                // An error is only written when the rule supplies the error entry. Otherwise
                // checking falls through to the next rule.
                if (bytes.ContainsKey(errorId))
                {
                    bytes[errorId].Changed = "Error";
                    return bytes;
                }
            }
        }

        // FSS is one bit, and "0" there is rejected.
        if (bytes.ContainsKey("FSS") && !string.IsNullOrEmpty(bytes["FSS"].Changed) && bytes["FSS"].Changed == "0")
        {
            if (bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Error: FSS Invalid";
                return bytes;
            }
        }

        // BSS is two bits and must read exactly "10".
        if (bytes.ContainsKey("BSS") && !string.IsNullOrEmpty(bytes["BSS"].Changed) && bytes["BSS"].Changed != "10")
        {
            if (bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Error: BSS Invalid";
                return bytes;
            }
        }

        // A Null Frame Indicator of "0" labels the packet as Null. This check comes before Sync
        // and Startup, so a null frame that also has those bits set is still shown as Null.
        if (bytes.ContainsKey("Null Frame Indicator") && !string.IsNullOrEmpty(bytes["Null Frame Indicator"].Changed) && bytes["Null Frame Indicator"].Changed == "0")
        {

            if (bytes.ContainsKey(packetId))
            {
                bytes[packetId].Changed = "Null";
                return bytes;
            }
        }

        // Sync takes priority over Startup when both indicator bits are "1".
        if (bytes.ContainsKey("Sync Frame Indicator") && !string.IsNullOrEmpty(bytes["Sync Frame Indicator"].Changed) && bytes["Sync Frame Indicator"].Changed == "1")
        {

            if (bytes.ContainsKey(packetId))
            {
                bytes[packetId].Changed = "Sync";
                return bytes;
            }
        }

        if (bytes.ContainsKey("Startup Frame Indicator") && !string.IsNullOrEmpty(bytes["Startup Frame Indicator"].Changed) && bytes["Startup Frame Indicator"].Changed == "1")
        {

            if (bytes.ContainsKey(packetId))
            {
                bytes[packetId].Changed = "Startup";
                return bytes;
            }
        }

        if (bytes.ContainsKey("Frame ID") && !string.IsNullOrEmpty(bytes["Frame ID"].Changed))
        {
            // Frame ID 0 is invalid: the error is set only when the ID holds no '1' at all.
            int firstOne = bytes["Frame ID"].Changed.IndexOf('1');
            if (firstOne == -1)
            {
                if (bytes.ContainsKey(errorId))
                {
                    bytes[errorId].Changed = "Error: FrameID Invalid";
                    return bytes;
                }
            }
        }

        // FES is two bits and must read exactly "01".
        if (bytes.ContainsKey("FES") && !string.IsNullOrEmpty(bytes["FES"].Changed) && bytes["FES"].Changed != "01")
        {
            if (bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Error: FES Invalid";
                return bytes;
            }
        }
        // When nothing matched, the fields come back with no label or error written.
        return bytes;
    }
}
