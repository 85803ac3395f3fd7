using System;
using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class UartProtocolDecoder : BaseProtocolPlugin
{
    #region Public Properties   
    /// <summary>
    /// Unique name of protocol plugin 
    /// </summary>
    public override string Protocol
    {
        get { return "RS232/UART"; }
    }

    public override IProtocolBaudRate BaudRate
    {
        get 
        {
            return new ProtocolBaudRate(0, 57600, true);
        }
    }

    public override IProtocolBusBitOrder BusBitOrder
    {
        get 
        {
            return new ProtocolBusBitOrder(SerialBitOrder.Lsb, "SerialDecoding.Tag_BusBitOrder"); 
        }
    }

    public override IProtocolBitEncoding BitEncoding
    {
        get 
        {
            return new ProtocolBitEncoding(SerialBitEncoding.Uart); 
        }
    }

    public override IProtocolInvertPacketSettings InvertPacketBits
    {
        get
        {
            return new ProtocolInvertPacketSettings(true, "SerialDecoding.Tag_InvertPacketBits");
        }
    }

    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            var details = new Dictionary<int, IProtocolChannelDefinition>();
            // Channel key 0 must match the key used in PacketStartConditions.
            details.Add(0, new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN));
            return details;
        }
    }

    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            var conditions = new Dictionary<int, IPacketCondition>();
            // A falling edge starts each frame on channel 0.
            var con = new PacketSignalEdgeCondition(SignalEdge.Falling, "SerialDecoding.Tag_PacketStartEdge");
            conditions.Add(0, con);
            
            return conditions;
        }
    }

    public override List<string> PacketTypes
    {
        get
        {
            var packets = new List<string>();
            packets.Add("Data");

            return packets;
        }
    }

    public override List<string> PacketsFollowingStartCondition
    {
        get
        {
            var packetsConTypes = new List<string>();
            packetsConTypes.Add("Data");

            return packetsConTypes;
        }
    }

    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            var columns = new Dictionary<string, IProtocolTableColumn>();
            // Column keys must match the field names in GetPacketFields and the keys read in
            // IsValid.
            columns.Add("Start Bit", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("Data bytes", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
            columns.Add("Parity Bits", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
            columns.Add("Stop Bits", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));

            return columns;
        }
    }
    #endregion

    #region Public Methods
    /// <summary>
    /// Return packet fields for specific packet.
    /// </summary>
    /// <param name="packetName">packet type</param>
    /// <returns>packet fields used for protocol decoder.</returns>
    /// <remarks>This method is used by the protocol decode framework.</remarks>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        if (packetName == "Data")
        {
            var packetFields = new List<IProtocolPacketField>();
            packetFields.Add(new ProtocolPacketField("Start Bit", 1));
            // The data field is 8 bits wide. Bit order comes from BusBitOrder, which is LSB first.
            packetFields.Add(new ProtocolPacketField("Data bytes", 8, null, false, true, null, null, null, null, true, showInAdvancedSettings: "SerialDecoding.Tag_DataBits"));
            // Parity takes one bit when a parity type is chosen and none otherwise. CheckForParity
            // uses this width to decide whether a missing parity field is an error.
            packetFields.Add(new ProtocolPacketField("Parity Bits", _uartParity == UARTParityType.None ? 0 : 1, showInAdvancedSettings: "SerialDecoding.Tag_ParityBits"));
            packetFields.Add(new ProtocolPacketField("Stop Bits", 1, showInAdvancedSettings: "SerialDecoding.Tag_StopBits"));

            return packetFields;
        }

        return new List<IProtocolPacketField>();
    }

    public override void Initialize()
    {
        // Parity is reset to None and the lookup rebuilt on every Initialize, before the base
        // class initialises.
        _uartParity = UARTParityType.None;
        _parityDict = new Dictionary<string, UARTParityType>();
        _parityDict.Add("None", UARTParityType.None);
        _parityDict.Add("Even", UARTParityType.Even);
        _parityDict.Add("Odd", UARTParityType.Odd);
        _parityDict.Add("Mark", UARTParityType.Mark);
        _parityDict.Add("Space", UARTParityType.Space);


        base.Initialize();
    }

    public override void UpdateSettings(bool bitsInverted)
    {
        _bitsInverted = bitsInverted;
        // The characters treated as one and zero swap with the inversion flag: the bits arrive as
        // line levels, so a one is '1' (high) normally and '0' when inverted (RS232 line levels), as
        // the field initialisers below have it. Every count in CheckForParity depends on this
        // mapping being set before IsValid runs.
        if (_bitsInverted)
        {
            _1 = '0';
            _0 = '1';
        }
        else
        {
            _1 = '1';
            _0 = '0';
        }
    }

    /// <summary>
    /// The protocol plugin is permited to determine any user configuration (bascially extentions to the base class settings such as baud rate) , the settings 
    /// should be returned as a Generic dictionary, the key is used as the user interface label for the the settings value.
    /// </summary>
    /// <returns>A generic dictionary of settings</returns>
    /// <remarks>This method is used by the interface to create parameter labels.</remarks>
    public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        var tempDict = new Dictionary<int, string>();
        foreach (var kvp in _parityDict)
        {
            // The lookup is keyed by the enum's integer value, so the UI index equals
            // (int)UARTParityType. This relies on each enum member appearing only once in
            // _parityDict.
            tempDict.Add((int)kvp.Value, kvp.Key);
        }

        var returnDictionary = new Dictionary<string, IProtocolAdditionalSetting>();
        returnDictionary.Add("Parity", new ProtocolAdditionalSetting("Parity", GetParityTypeInt(), tempDict));

        return returnDictionary;
    }

    /// <summary>
    /// Update paramater refid and his value.
    /// </summary>
    /// <param name="refId">reference ID of parameter.</param>
    /// <param name="newValueIndex">new value index for parameter.</param>
    /// <remarks>This method is used when the user changes the value of a parameter.</remarks>
    public override void UpdateAdditionalSetting(string refId, int newValueIndex)
    {
        switch (refId)
        {
            case "Parity":
                foreach (var kvp in _parityDict)
                {
                    // An index that matches no parity type leaves _uartParity unchanged.
                    if (newValueIndex == (int)kvp.Value)
                    {
                        _uartParity = kvp.Value;
                    }
                }

                break;
        }
        
    }

    /// <summary>
    /// Checks run in order: start bit, then parity, then stop bit. The first error found is stored
    /// in the errorId field and returned, so each frame reports at most one error.
    /// </summary>
    public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
    {
        // The Start Bit needs to be seen
        if (bytes.ContainsKey("Start Bit"))
        {
            // An error is written only when the errorId entry exists. If it is absent, validation
            // goes on to the next check instead of returning.
            if(string.IsNullOrEmpty(bytes["Start Bit"].Changed) && bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Form Error - Start Bit not found";
                return bytes;
            }
        }
        else
        {
            if (bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Form Error - Start Bit not found";
                return bytes;
            }
        }

        // Check the Parity Bits
        var parityCheckStr = CheckForParity(bytes);
        if (!string.IsNullOrEmpty(parityCheckStr) && bytes.ContainsKey(errorId))
        {
            bytes[errorId].Changed = parityCheckStr;
            return bytes;
        }

        // The Stop Bit needs to be found
        if (bytes.ContainsKey("Stop Bits"))
        {
            if(!string.IsNullOrEmpty(bytes["Stop Bits"].Changed))
            {
                // Every stop bit must read as a logical one; any other character is an "In Stop Bit"
                // error.
                if (bytes["Stop Bits"].Changed.Trim(_1).Length != 0)
                {
                    if (bytes.ContainsKey(errorId))
                    {
                        bytes[errorId].Changed = "Error: In Stop Bit";
                        return bytes;
                    }
                }
            }
            else
            {
                if (bytes.ContainsKey(errorId))
                {
                    bytes[errorId].Changed = "Error: Stop Bit not found";
                    return bytes;
                }
            }
        }

        return bytes;
    }
    #endregion

    #region Private Methods
    /// <summary>
    /// Returns an empty string when the frame passes, otherwise the first error found. A missing
    /// "Parity Bits" or "Data bytes" entry counts as an empty field.
    /// </summary>
    private string CheckForParity(Dictionary<string, IProtocolDecodedField> bytes)
    {
        // Check if a parity bit exists when there should be one
        if (_uartParity != UARTParityType.None && !bytes.ContainsKey("Parity Bits") || (bytes.ContainsKey("Parity Bits") && string.IsNullOrEmpty(bytes["Parity Bits"].Changed)))
        {
            // The missing-parity error is raised only when the packet definition gives the parity
            // field a nonzero width. With parity None GetPacketFields sets a 0-bit width, and
            // control falls through to the counting below.
            if (GetFieldFromPacket("Data", "Parity Bits").BitCount > 0)
            {
                return "Error: Partiy Bit not found";
            }
        }

        // Check if a parity bit exists when there should not be one
        if (_uartParity == UARTParityType.None && bytes.ContainsKey("Parity Bits") && !string.IsNullOrEmpty(bytes["Parity Bits"].Changed))
        {
            return "Error: Partiy Bit should not be found";
        }

        int oneCount = 0;
        int parityOneCount = 0;
        int parityZeroCount = 0;

        IProtocolDecodedField dataField, parityField;
        string dataBits = bytes.TryGetValue("Data bytes", out dataField) ? dataField.Changed ?? string.Empty : string.Empty;
        string parityBits = bytes.TryGetValue("Parity Bits", out parityField) ? parityField.Changed ?? string.Empty : string.Empty;

        foreach (var ch in dataBits)
        {
            // _1 follows the inversion setting from UpdateSettings, so these are logical ones, not
            // raw characters.
            if (ch == _1)
            {
                oneCount++;
            }
        }

        foreach(var ch in parityBits)
        {
            if(ch == _1)
            {
                parityOneCount++;
            }
            else if(ch == _0)
            {
                parityZeroCount++;
            }
        }

        // This flag is true when the total count of ones is even. For example, data with 3 ones
        // plus a parity "1" gives 4, so the flag is true. Odd mode treats that as an error and
        // Even mode accepts it.
        bool evenParity = (oneCount + parityOneCount) % 2 == 0 ? true : false;

        if (_uartParity == UARTParityType.Odd)
        {
            if(evenParity)
            {
                return "Error: Odd Parity";
            }
        }
        else if (_uartParity == UARTParityType.Even)
        {
            if(!evenParity)
            {
                return "Error: Even Parity";
            }
        }
        else if(_uartParity == UARTParityType.Mark)
        {
            // Mark requires every parity character to be a logical one. An empty parity string
            // passes because 0 == 0.
            if(parityOneCount != parityBits.Length)
            {
                return "Error: Mark Parity";
            }
        }
        else if(_uartParity == UARTParityType.Space)
        {
            // Space requires every parity character to be a logical zero. A character that is
            // neither _1 nor _0 fails this check.
            if(parityZeroCount != parityBits.Length)
            {
                return "Error: Space Parity";
            }
        }

        return string.Empty;
    }

    private int GetParityTypeInt()
    {
        foreach(var kvp in _parityDict)
        {
            if(kvp.Value == _uartParity)
            {
                return (int)kvp.Value;
            }
        }

        // Falls back to 0, which is None, when the current parity is not in the table.
        return 0;
    }

    private IProtocolPacketField GetFieldFromPacket(string packet, string field)
    {
        foreach (var f in GetPacketFields(packet))
        {
            if (f.FieldName == field)
            {
                return f;
            }
        }

        return null;
    }

    #endregion

    #region Private Properties
    private UARTParityType _uartParity;
    #endregion

    #region Private Data
    private bool _bitsInverted = true;
    private char _1 = '0', _0 = '1';
    private Dictionary<string, UARTParityType> _parityDict = new Dictionary<string, UARTParityType>();
    #endregion

    public enum UARTParityType
    {
        None,
        Even,
        Odd,
        Mark,
        Space
    }
}
