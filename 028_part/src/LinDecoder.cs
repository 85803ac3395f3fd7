using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

/// <summary>
/// 
/// LIN
/// 
/// All receiver enhanced checksum calculations are done on the 8bit sum from byte 1 to n and the actual sum in byte n+1
/// this creates a final checksum value which needs to be either positive or negative
/// therefore the calcuation is slitly different from how normal check sums would be calculated
/// 
/// regular bit changes cause errors due to insufficient line bias compared to the data line transitions
///  -> line bias will need to be raised if this is a problem
/// 
/// </summary>
public class LinDecoder : BaseProtocolPlugin
{
    /// <summary>
    /// checksum of LIN packet
    /// calculated using all the data bytes and possibly protected ID (in case of enhanced)
    /// 
    /// ID parity bits 
    ///     Bit0 = P0					
    ///     Bit1 = P1					
    ///     Bit0 = ID0 xor ID1 xor ID2 xor ID4
    ///     Bit1 = not ((ID1 xor ID3 xor ID4 xor ID5)
    /// </summary>
    private enum LINChecksumType { Classic = 0, Enhanced }

    #region Variables

    /// <summary>
    /// bits inverted setting for signal input
    /// </summary>
    private bool _bitsInverted = true;

    /// <summary>
    /// bit value 0 (non-inverted)
    /// </summary>
    private char _zero = '0';

    /// <summary>
    /// bit value 1 (non-inverted)
    /// </summary>
    private char _one = '1';

    /// <summary>
    /// Classic / Enhanced checksum (enhanced is default)
    /// </summary>
    private LINChecksumType _checksumType = LINChecksumType.Enhanced;

    /// <summary>
    /// checksum types with strings
    /// </summary>
    private Dictionary<string, LINChecksumType> _possibleChecksumTypes = new Dictionary<string, LINChecksumType>();

    #endregion

    #region BaseProtocolPlugin members

    public override string Protocol
    {
        get { return "LIN"; }
    }

    public override IProtocolBaudRate BaudRate
    {
        get { return new ProtocolBaudRate(0, 19200f, true); }
    }

    public override IProtocolBusBitOrder BusBitOrder
    {
        get
        {
            return new ProtocolBusBitOrder(SerialBitOrder.LsBitFirst, "SerialDecoding.Tag_BusBitOrder");
        }
    }

    public override IProtocolBitEncoding BitEncoding
    {
        get
        {
            return new ProtocolBitEncoding(SerialBitEncoding.Nrz);
        }
    }

    public override IProtocolInvertPacketSettings InvertPacketBits
    {
        get { return new ProtocolInvertPacketSettings(true, "SerialDecoding.Tag_InvertPacketBits"); }
    }

    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
    {
        get
        {
            Dictionary<int, IProtocolChannelDefinition> channelDetails = new Dictionary<int, IProtocolChannelDefinition>();
            channelDetails.Add(0, new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN));
            return channelDetails;
        }
    }

    /// <summary>
    /// all start conditions which are valid
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions
    {
        get
        {
            Dictionary<int, IPacketCondition> packetStartConditions = new Dictionary<int, IPacketCondition>();
            PacketSignalEdgeCondition startCondition = new PacketSignalEdgeCondition(SignalEdge.Falling, "SerialDecoding.Tag_PacketStartEdge");
            packetStartConditions.Add(0, startCondition);
            return packetStartConditions;
        }
    }

    public override List<string> PacketTypes
    {
        get
        {
            List<string> ret = new List<string>();
            ret.Add("Data");
            return ret;
        }
    }

    /// <summary>
    /// Returns the packet types that can follow for each start condition.  Normally there will be one start condition and one following packet type
    /// </summary>
    public override List<string> PacketsFollowingStartCondition
    {
        get
        {
            List<string> ret = new List<string>();
            ret.Add("Data");
            return ret;
        }
    }


    /// <summary>
    /// Returns the column information, stating how the column should be displayed
    /// </summary>
    public override Dictionary<string, IProtocolTableColumn> TableColumns
    {
        get
        {
            //special display 
            Dictionary<string, IProtocolTableColumn> ret = new Dictionary<string, IProtocolTableColumn>();

            ret.Add("Break", new ProtocolTableColumn());
            ret.Add("Sync", new ProtocolTableColumn());
            ret.Add("PID", new ProtocolTableColumn());
            ret.Add("Data bytes", new ProtocolTableColumn());
            ret.Add("Checksum", new ProtocolTableColumn());

            return ret;
        }
    }

    /// <summary>
    /// each packet type has a defined set of fields;
    /// </summary>
    /// <param name="packetName"></param>
    /// <returns></returns>
    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        if (packetName == "Data")
        {
            List<IProtocolPacketField> ret = new List<IProtocolPacketField>();

            //break always low
            ret.Add(new ProtocolPacketField("Break", -1, null, false, false, null, null, null, null, false,
                new PacketFieldEndDefinition(new List<string>() { "1" }, -1, true)));
            //sync start bit
            ret.Add(new ProtocolPacketField("S Start", 1, null, false, false, new List<string>() { "0" }));
            //sync
            ret.Add(new ProtocolPacketField("Sync", 8, null, false, false, new List<string>() { "10101010" }));
            //sync stop bit
            ret.Add(new ProtocolPacketField("S Stop", 1, null, false, false, new List<string>() { "1" },
                null, null, null, false, null, new PacketFieldInterspaceDefinition(1, -1, -1)));
            //PID start bit
            ret.Add(new ProtocolPacketField("P Start", 1, null, false, false, new List<string>() { "0" }));
            //Start an ID BUT the ID is the field name
            ret.Add(new ProtocolPacketField("PID", 8, null, false, true));
            //PID stop bit
            ret.Add(new ProtocolPacketField("P Stop", 1, null, false, false, new List<string>() { "1" }));

            //Start a data bytes
            ret.Add(new ProtocolPacketField("Data bytes", -1, null, false, true, null, null, null, null, true,
                new PacketFieldEndDefinition(new List<string>(){"1111111111"}, 80, false),
                new PacketFieldInterspaceDefinition(1, -1, 10),
                new PacketFieldIgnoreBitsDefinition(10, new List<int>() { 0, 9 })
                ));
            //checksum start bit
            ret.Add(new ProtocolPacketField("C Start", 1, null, false, false, new List<string>() { "0" }));
            //checksum
            ret.Add(new ProtocolPacketField("Checksum", 8, null, false, false));
            //checksum stop bit
            ret.Add(new ProtocolPacketField("C Stop", 1, null, false, false, new List<string>() { "1" }));
            

            return ret;
        }
        return new List<IProtocolPacketField>();
    }



    /// <summary>
    /// Initialization
    /// </summary>
    public override void Initialize()
    {
        // The checksum type goes back to enhanced and the table is rebuilt, so calling this again
        // doesn't add duplicate keys. The two enum values also serve as the option indices in the
        // settings.
        _checksumType = LINChecksumType.Enhanced;
        _possibleChecksumTypes = new Dictionary<string, LINChecksumType>();
        _possibleChecksumTypes.Add("Classic - Data Only", LINChecksumType.Classic);
        _possibleChecksumTypes.Add("Enhanced - Data + ID", LINChecksumType.Enhanced);
        base.Initialize();
    }

    /// <summary>
    /// update the settings for bits if the user changes the inverted option
    /// </summary>
    /// <param name="bitsInverted"></param>
    public override void UpdateSettings(bool bitsInverted)
    {
        //zero and one refer to 1 and 0 for non-inverted
        //for an inverted signal, zero is actually 1, but we use the non-inverted signal
        _bitsInverted = bitsInverted;

        // _one and _zero are read by the parity check, the break check and Invert. Changing the
        // inversion changes all three of them.
        if (_bitsInverted)
        {
            _one = '0';
            _zero = '1';
        }
        else
        {
            _one = '1';
            _zero = '0';
        }
    }

    public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
    {
        //checksum
        Dictionary<int, string> checkType = new Dictionary<int, string>();
        foreach (KeyValuePair<string, LINChecksumType> additional in _possibleChecksumTypes)
        {
            // The list of options is keyed by the enum's integer value, so the index the user
            // picks is the same number as the LINChecksumType value.
            checkType.Add((int)additional.Value, additional.Key);
        }

        Dictionary<string, IProtocolAdditionalSetting> settings = new Dictionary<string, IProtocolAdditionalSetting>();
        settings.Add("CheckSumType", new ProtocolAdditionalSetting("Checksum", GetCheckSumType(), checkType));

        return settings;
    }

    public override void UpdateAdditionalSetting(string refId, int newValueIndex)
    {
        switch (refId)
        {
            case "CheckSumType":
                {
                    // An index that matches no enum value leaves the current checksum type as it
                    // is.
                    foreach (KeyValuePair<string, LINChecksumType> additional in _possibleChecksumTypes)
                    {
                        if (newValueIndex == (int)additional.Value)
                        {
                            _checksumType = additional.Value;
                        }
                    }
                }
                break;
            default:
                break;
        }
    }

    /// <summary>
    /// Called after the bytes have been extracted from the signal - this is so that additional fields can be added and checked for validity
    /// </summary>
    /// <param name="packetId"></param>
    /// <param name="errorId"></param>
    /// <param name="bytes"></param>
    /// <returns></returns>
    public override Dictionary<string, IProtocolDecodedField> IsValid(
        string packetId, string errorId,
        Dictionary<string, IProtocolDecodedField> bytes)
    {
        //the break must be low over its whole length
        if (bytes.ContainsKey("Break") && !String.IsNullOrEmpty(bytes["Break"].Changed))
        {
            string breakString = bytes["Break"].Changed;
           
            //drop the delimiting bit, depending on which end is parsed first
            if (BusBitOrder.BitOrder == SerialBitOrder.LsBitFirst)
            {
                // LSB-first strings hold the delimiting "1" at index 0, otherwise at the end.
                // Removing it keeps the end marker from counting as a high bit within the break.
                breakString = breakString.Substring(1);
            }
            else
            {
                breakString = breakString.Substring(0, breakString.Length - 1);
            }

            // _one marks the high level under the current inversion. Any such bit left in the
            // break after its delimiter is removed means the break went high before it should
            // have. An error is set only when the errorId field exists, and then nothing else is
            // checked.
            int index = breakString.IndexOf(_one);
            //we found the low bit in place of the "0" which is important
            //therfore its an error
            if (index != -1)
            {
                if (bytes.ContainsKey(errorId))
                {
                    bytes[errorId].Changed = "Error";
                    return bytes;
                }
            }
        }

        //no valid sync pattern
        if (bytes.ContainsKey("Sync") && !String.IsNullOrEmpty(bytes["Sync"].Changed)
            && bytes["Sync"].Changed != "01010101" && bytes["Sync"].Changed != "10101010")
        {
            if (bytes.ContainsKey(errorId))
            {
                bytes[errorId].Changed = "Error: No Sync Pattern";
                return bytes;
            }
        }

        //check the parity bits
        //return type as string to return error or package type
        string packageType = String.Empty;
            decimal pidID = 0;
            if (bytes.ContainsKey("PID") && !String.IsNullOrEmpty(bytes["PID"].Changed))
            {
                string pid = bytes["PID"].Changed;
                // The field text is most significant bit first, as the checksum reads it: the first
                // two characters are P1 and P0, the last six the identifier. Substring throws if
                // the PID is shorter than six characters.
                string id = pid.Substring(pid.Length - 6);
                string parity = pid.Substring(0, 2);

                // The ID is taken as binary text. Example: "111100" is 60, which marks a
                // diagnostic frame. Six bits can never go above 63, so one of the three labels is
                // always set.
                pidID = Convert.ToDecimal(Bin2Dec(id));

                //check package type
                if (pidID <= 59) //0x00 - 0x3B
                {
                    //data package
                    packageType = "Unconditional";
                }
                else if (pidID >= 60 && pidID <= 61)
                {
                    //diagnostic package
                    packageType = "Diagnostic";
                }
                else if (pidID >= 62 && pidID <= 63)
                {
                    packageType = "Reserved";
                }

                string error = string.Empty;
                bool hasError = ValidateID(out error, id, parity);
                // When the parity fails, the checksum is not checked at all. Only the parity error
                // and the frame label are written.
                if (hasError)
                {
                    if (bytes.ContainsKey(errorId) && !string.IsNullOrEmpty(error))
                    {
                        bytes[errorId].Changed = error;
                    }
                    if (bytes.ContainsKey(packetId) && !string.IsNullOrEmpty(packageType))
                    {
                        bytes[packetId].Changed = packageType;
                    }
                    return bytes;
                }
            }

            //diagnostic frames PID60 and 61 always use the classic checksum
            if (bytes.ContainsKey("Checksum") && bytes.ContainsKey("Data bytes")
                && !String.IsNullOrEmpty(bytes["Checksum"].Changed) && !String.IsNullOrEmpty(bytes["Data bytes"].Changed))
            {
                //checksum
                string error = string.Empty;
                // PIDs 60 and 61 force the classic sum even when the enhanced type is chosen.
                // pidID stays 0 when there is no PID, and 0 takes the user's setting.
                bool classic = _checksumType == LINChecksumType.Classic || (pidID == 60 || pidID == 61);
                string checkString = bytes["Checksum"].Changed;
                string dataString = bytes["Data bytes"].Changed;
                string pidNum = String.Empty;
                if (bytes.ContainsKey("PID"))
                {
                    pidNum = bytes["PID"].Changed;
                }
                bool hasError = ValidateChecksum(out error, classic, checkString, dataString, pidNum);
                if (hasError)
                {
                    if (bytes.ContainsKey(errorId) && !string.IsNullOrEmpty(error))
                    {
                        bytes[errorId].Changed = error;
                    }
                    if (bytes.ContainsKey(packetId) && !string.IsNullOrEmpty(packageType))
                    {
                        bytes[packetId].Changed = packageType;
                    }
                    return bytes;
                }
            }

            // The frame type is written only if the PID was decoded. If it wasn't, packageType is
            // still empty and the packet field is left unchanged.
            if (bytes.ContainsKey(packetId) && !String.IsNullOrEmpty(packageType))
            {
                bytes[packetId].Changed = packageType;
            }

        return bytes;
    }



    #endregion

    #region support

    /// <summary>
    /// get the checksum type index
    /// </summary>
    /// <returns></returns>
    private int GetCheckSumType()
    {
        //return index
        foreach (KeyValuePair<string, LINChecksumType> additionalSetting in _possibleChecksumTypes)
        {
            if (additionalSetting.Value == _checksumType)
            {
                // The return value is the enum value itself, which is the option index. If nothing
                // matches, 0 (Classic) is returned.
                return (int)additionalSetting.Value;
            }
        }
        return 0;
    }

    /// <summary>
    /// calculate 2 parity bits for LIN (p0 and p1)
    /// </summary>
    /// <param name="parityError">error message</param>
    /// <param name="id">6 bit long ID</param>
    /// <param name="parity">2 bit long parity bits (p0,p1)</param>
    /// <returns>true if an error occured</returns>
    private bool ValidateID(out string parityError, string id, string parity)
    {
        parityError = string.Empty;
        // The check is skipped when either length is wrong, so the indexing below stays in range.
        if (id.Length != 6 || parity.Length != 2)
        {
            return false;
        }
        //Bit0 = ID0 xor ID1 xor ID2 xor ID4
        //Bit1 = not (ID1 xor ID3 xor ID4 xor ID5)
        //create two bit strings of the correct bits; id holds ID5 first, so IDk is id[5 - k]
        StringBuilder bit0 = new StringBuilder();
        StringBuilder bit1 = new StringBuilder();
        bit0.Append(id[5]);
        bit0.Append(id[4]);
        bit0.Append(id[3]);
        bit0.Append(id[1]);
        bit1.Append(id[4]);
        bit1.Append(id[2]);
        bit1.Append(id[1]);
        bit1.Append(id[0]);
        //calculate the parity for the two different bit strings; parity holds P1 first
        char p0 = parity[1];
        char p1 = parity[0];
        //count high bits
        int numHighBits = 0;
        char tmpBit;
        //p with first id bits
        bool bit0Parity;
        string oneString = bit0.ToString();
        for (int i = 0; i < oneString.Length; i++)
        {
            tmpBit = oneString[i];
            if (tmpBit == _one)
            {
                numHighBits++;
            }
        }
        //an odd number of "1"s is expected to match the _one bit value (the xor is 1)
        bit0Parity = (numHighBits % 2 == 0) ? false : true;
        //calculate the checksum with the second id bits / for bit1
        numHighBits = 0;
        bool bit1Parity;
        string twoString = bit1.ToString();
        for (int i = 0; i < twoString.Length; i++)
        {
            tmpBit = twoString[i];
            if (tmpBit == _one)
            {
                numHighBits++;
            }
        }
        //an even number of "1"s is expected to match the _one bit value (the negated xor is 1)
        bit1Parity = (numHighBits % 2 == 0) ? true : false;

        bool error = false;
        //bit0Parity is for p0, bit1Parity for p1
        //we must use _one or _zero since p0 and p1 are non-inverted, thus non-inverted bit values.
        if ((p0 == _one && bit0Parity == true) ||
            (p0 == _zero && bit0Parity == false))
        {
            error = false;
        }
        else
        {
            error = true;
        }

        // P1 is checked separately, so that a mismatch on either bit, or on both, produces the
        // same "Error: Parity".
        if (!((p1 == _one && bit1Parity == true) ||
            (p1 == _zero && bit1Parity == false)))
        {
            error = true;
        }

        if (error == true)
        {
            parityError = "Error: Parity";
            return true;
        }

        return false;
    }

    /// <summary>
    /// 
    /// </summary>
    /// <param name="error"></param>
    /// <param name="classic">calculate over the data bytes only</param>
    /// <param name="checksum"></param>
    /// <param name="data"></param>
    /// <param name="pid">required for checksum</param>
    /// <returns></returns>
    private bool ValidateChecksum(out string error, bool classic, string checksum, string data, string pid)
    {
        error = string.Empty;

        if (!String.IsNullOrEmpty(data))
        {
            string calcChecksum = String.Empty;

            if (classic)
            {
                // data.Length / 8 counts the whole bytes, so trailing bits that don't make up a
                // full byte are ignored. The helpers read the first eight characters without any
                // check, so data has to hold at least one full byte.
                calcChecksum = CreateChecksum(data, data.Length / 8);
            }
            else
            {
                calcChecksum = CreateChecksum(data, pid, data.Length / 8);
            }

            // No error is raised if either string is empty. The comparison is plain text, so both
            // strings have to use the same characters and the same bit order.
            if (!String.IsNullOrEmpty(calcChecksum) && !String.IsNullOrEmpty(checksum) && checksum != calcChecksum)
            {
                    error = "Error: Checksum Not matching to " + calcChecksum;
                return true;
            }
        }

        return false;
    }

    /// <summary>
    /// Classic checksum calculation over the data bytes only
    /// </summary>
    /// <param name="data"></param>
    /// <param name="byteCount"></param>
    /// <returns></returns>
    private string CreateChecksum(string data, int byteCount)
    {
        string ret = string.Empty;
        
        //we need to use the non-inverted signal for calculations
        //normal checksum calculations are done with whatever the bit value is, BUT
        //since we are inverted, we need to use the original bits

        string dataByte = string.Empty;
        string nextByte = string.Empty;
        int sum = 0;
        dataByte = data.Substring(0, 8);
        // Bytes are summed with an end-around carry: any sum of 256 or more has 255 taken off, so
        // the total never leaves 0..255. Example: 0xF0 + 0x20 = 272, which becomes 17 (0x11).
        sum = Convert.ToInt32(dataByte, 2);
        for (int i = 0; i < byteCount - 1; i++)
        {
            nextByte = data.Substring((8 * (i + 1)), 8);
            sum += Convert.ToInt32(nextByte, 2);

            if (sum >= 256)
            {
                sum -= 255;
            }
        }

        // PadLeft keeps the result at eight characters, so it can be compared as text with the
        // decoded checksum field. An unpadded 17 would give "10001", which would never equal an
        // eight-bit string.
        ret = Convert.ToString(sum, 2).PadLeft(8, '0');

        //output (calculation is done not inverted, so the output must also be inverted).
        ret = Invert(ret);
        return ret;
    }

    /// <summary>
    /// Create the enhanced check sum 
    /// </summary>
    /// <param name="data"></param>
    /// <param name="pid"></param>
    /// <returns></returns>
    private string CreateChecksum(string data, string pid, int byteCount)
    {
        string ret = string.Empty;
        string pidByte = string.Empty;
        string dataByte = string.Empty;
        int sum = 0;

        //calculated over ID and data bytes
        //sum first id
        pidByte = pid;
        //get the first data byte
        dataByte = data.Substring(0, 8);
        //sum first id and first data byte
        sum = Convert.ToInt32(pidByte, 2) + Convert.ToInt32(dataByte, 2);
        if (sum >= 256)
        {
            sum -= 255;
        }

        //iterate from the second byte
        for (int i = 0; i < byteCount - 1; i++)
        {
            dataByte = data.Substring((8 * (i + 1)), 8);
            sum += Convert.ToInt32(dataByte, 2);

            if (sum >= 256)
            {
                sum -= 255;
            }
        }

        ret = Convert.ToString(sum, 2).PadLeft(8, '0');

        //output (calculation is done not inverted, so the output must also be inverted).
        ret = Invert(ret);
        return ret;
    }

    /// <summary>
    /// Convert binary into decimal strings
    /// </summary>
    /// <param name="bin"></param>
    /// <returns></returns>
    private string Bin2Dec(string bin)
    {
        if (String.IsNullOrEmpty(bin))
        {
            return bin;
        }
        string ret = bin;
        // Convert.ToInt64 throws on any character that isn't 0 or 1, so the PID must be pure
        // binary text.
        ret = Convert.ToInt64(bin, 2).ToString();
        ret = ret.Trim();
        return ret;
    }

    /// <summary>
    /// ONLY FIELDS AFTER SYNC
    /// Invert check sums and IDs
    /// </summary>
    /// <param name="binaryString"></param>
    /// <returns></returns>
    private string Invert(string binaryString)
    {
        if (string.IsNullOrEmpty(binaryString))
        {
            return binaryString;
        }

        StringBuilder builder = new StringBuilder();
        char single;
        string hexVal = binaryString;

        for (int i = 0; i < hexVal.Length; i++)
        {
            single = hexVal[i];
            if (single == _one)
            {
                builder.Append(_zero);
            }
            else if (single == _zero)
            {
                builder.Append(_one);
            }
            else
            {
                builder.Append(single);
            }
        }

        return builder.ToString();
    }

    #endregion
}
