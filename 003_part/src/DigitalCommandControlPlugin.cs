/*
 * Defines a Digital Command Control decoder for the plugin framework by overriding
 * BaseProtocolPlugin members. It declares one data channel, MSB-first Manchester bit encoding, and
 * a packet start condition of twelve consecutive 1 bits. A packet type named "Data" follows that
 * condition, and GetPacketFields splits it into a preamble, the data bytes and a single end bit.
 * UpdateSettings chooses which characters stand for one and zero, and IsValid returns the decoded
 * fields unchanged.
 */
using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

public class DigitalCommandControlPlugin : BaseProtocolPlugin
{
    public override string Protocol => "Digital Command Control [BETA]";

    public override IProtocolBaudRate BaudRate =>
        new ProtocolBaudRate(0, false);

    public override IProtocolBusBitOrder BusBitOrder =>
        new ProtocolBusBitOrder(SerialBitOrder.MsbFirst, "SerialDecoding.Tag_BusBitOrder");

    public override IProtocolBitEncoding BitEncoding =>
        new ProtocolBitEncoding(SerialBitEncoding.ManchesterAtSampleClockFrequency);

    public override IProtocolBitEncodingTransformation BitTransformations =>
        new ProtocolBitTransformation(SignalEdge.Falling, 5.5e-05f, 0.00011f, 6e-05f, 0.00012f);

    /// <summary>
    /// Each expression-bodied property builds a new collection on every read, so callers never
    /// share or mutate a stored instance.
    /// </summary>
    public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails =>
        new Dictionary<int, IProtocolChannelDefinition>
        {
            { 0, new ProtocolChannelDefinition("Data", false, float.NaN, float.NaN) }
        };

    /// <summary>
    /// Key 0 is the same key as the single channel in ChannelDetails, and the pattern is the same
    /// one that ends the data bytes field below.
    /// </summary>
    public override Dictionary<int, IPacketCondition> PacketStartConditions =>
        new Dictionary<int, IPacketCondition>
        {
            { 0,
                new PacketSignalPatternCondition("111111111111", true, null) }
        };

    public override List<string> PacketTypes =>
        new List<string>()
        {
             "Data"
        };

    /// <summary>
    /// This name must match the PacketTypes entry and the string tested in GetPacketFields exactly,
    /// or the packet gets no fields.
    /// </summary>
    public override List<string> PacketsFollowingStartCondition =>
        new List<string>
        {
            "Data"
        };

    /// <summary>
    /// Keys match the first two field names; PacketEndBit has no column.
    /// </summary>
    public override Dictionary<string, IProtocolTableColumn> TableColumns =>
        new Dictionary<string, IProtocolTableColumn>
        {
            { "Preamble", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true) },
            { "Data bytes", new ProtocolTableColumn(SerialDisplayFormat.Unsigned, true) }
        };

    public override List<IProtocolPacketField> GetPacketFields(string packetName)
    {
        // The comparison is exact and case-sensitive; any other name, including null, falls
        // through to the empty list.
        if (packetName == "Data")
        {
            // Preamble and Data bytes use length -1 and end at a bit pattern instead: the preamble
            // at the first "0", the data bytes at the next twelve 1s. PacketEndBit is one bit
            // expected to be "1".
            return new List<IProtocolPacketField>
            {
                new ProtocolPacketField(
                    "Preamble",
                    -1,
                    null,
                    false,
                    false,
                    null,
                    null,
                    null,
                    null,
                    false,
                    new PacketFieldEndDefinition(
                        new List<string> { "0" },
                        -1,
                        false)),

                new ProtocolPacketField(
                    "Data bytes",
                    -1,
                    null,
                    false,
                    true,
                    null,
                    null,
                    null,
                    null,
                    true,
                    new PacketFieldEndDefinition(
                        new List<string>{ "111111111111" },
                        -1,
                        false),
                    null,
                    new PacketFieldIgnoreBitsDefinition(
                        9,
                        new List<int> { 0 })),

                new ProtocolPacketField(
                    "PacketEndBit",
                    1,
                    null,
                    false,
                    false,
                    new List<string> { "1" })
            };
        }

        return new List<IProtocolPacketField>();
    }

    /// <summary>
    /// These defaults equal the result of UpdateSettings(false).
    /// </summary>
    private bool logicalBitOne = true;
    private char bitOneCharacter = '0';
    private char bitZeroCharacter = '1';
    public override void UpdateSettings(bool bitsInverted)
    {
        // For example, UpdateSettings(true) gives one '1' and zero '0'; UpdateSettings(false)
        // swaps them.
        logicalBitOne = bitsInverted;
        if (logicalBitOne)
        {
            bitOneCharacter = '1';
            bitZeroCharacter = '0';
        }
        else
        {
            bitOneCharacter = '0';
            bitZeroCharacter = '1';
        }
    }


    public override Dictionary<string, IProtocolDecodedField> IsValid(
        string packetId,
        string errorId,
        Dictionary<string, IProtocolDecodedField> bytes)
    {
        // No check is made; the same dictionary instance is returned.
        return bytes;
    }
}
