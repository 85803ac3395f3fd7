/*
 * Describes an SPI decoder to the GarraRio decoding framework through property values alone. It
 * declares three channels: data, clock and chip select. Bits are sampled under the validity
 * conditions, taken MSB first as plain binary, and grouped eight at a time into one "Data" packet
 * type shown as hex. No start or end conditions are given, so packet length is the only framing
 * rule. Most object-valued getters build new instances on every read, and the remaining overrides
 * return empty, zero or null results or do nothing.
 */
using System.Collections.Generic;
using Velbebex.GarraRio;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

#pragma warning disable 219, 162
public class SpiProtocolPlugin : BaseProtocolPlugin
{
	public override string Protocol { get { return "SPI"; } }
	public override IProtocolBaudRate BaudRate { get { return new ProtocolBaudRate(1, float.NaN, false); } }
	/// <summary>
	/// MSB first means the first sampled bit of a byte is its top bit, so sampled bits
	/// 1,0,1,0,0,0,0,1 form 0xA1.
	/// </summary>
	public override IProtocolBusBitOrder BusBitOrder { get { return new ProtocolBusBitOrder(SerialBitOrder.MsbFirst, "SerialDecoding.Tag_BusBitOrder"); } }
	public override IProtocolBitEncoding BitEncoding { get { return new ProtocolBitEncoding(SerialBitEncoding.Binary); } }
	public override IProtocolBitEncodingTransformation BitTransformations { get { return null; } }
	public override IProtocolInvertPacketSettings InvertPacketBits { get { return new ProtocolInvertPacketSettings(false, ""); } }
	public override IProtocolBitStuffingDefinition BitStuffing { get { return null; } }
	/// <summary>
	/// The keys 0, 1 and 2 are the channel indices that BitValidConditions and
	/// ReferenceChannelDefinition refer to, so renumbering here must be matched there. Only the
	/// chip select channel passes true as its second argument.
	/// </summary>
	public override Dictionary<int,IProtocolChannelDefinition> ChannelDetails { get {Dictionary<int,IProtocolChannelDefinition> channels = new Dictionary<int,IProtocolChannelDefinition>();ProtocolChannelDefinition mosiChannel = new ProtocolChannelDefinition("I/O", false, float.NaN, float.NaN);channels.Add(0, mosiChannel);ProtocolChannelDefinition clockChannel = new ProtocolChannelDefinition("Clk", false, float.NaN, float.NaN);channels.Add(1, clockChannel);ProtocolChannelDefinition chipSelChannel = new ProtocolChannelDefinition("Chip Sel", true, float.NaN, float.NaN);channels.Add(2, chipSelChannel);return channels; } }
	/// <summary>
	/// Index 1 is the clock channel declared in ChannelDetails.
	/// </summary>
	public override IProtocolReferenceChannelDefinition ReferenceChannelDefinition { get { return new ProtocolReferenceChannelDefinition(1, true); } }
	/// <summary>
	/// Bits are valid only on a rising clock edge while chip select is low, so a clock edge with
	/// chip select high yields no bit. The chip select level has no duration bounds (NaN).
	/// </summary>
	public override Dictionary<int,IPacketCondition> BitValidConditions { get {Dictionary<int,IPacketCondition> validityConditions = new Dictionary<int,IPacketCondition>();PacketSignalEdgeCondition clockEdgeCondition = new PacketSignalEdgeCondition(SignalEdge.RisingEdge, "SerialDecoding.Tag_ClockSamplingEdge");validityConditions.Add(1, clockEdgeCondition);PacketSignalLevelCondition chipSelLevelCondition = new PacketSignalLevelCondition(SignalLevel.LevelLow, showInAdvancedSettings: "SerialDecoding.Tag_ChipSelectLevel");validityConditions.Add(2, chipSelLevelCondition);return validityConditions; } }
	/// <summary>
	/// Start and end condition maps are empty, so no signal event opens or closes a packet.
	/// </summary>
	public override Dictionary<int, IPacketCondition> PacketStartConditions { get { return new Dictionary<int, IPacketCondition>(); } }
	public override Dictionary<int, IPacketCondition> PacketEndConditions { get { return new Dictionary<int, IPacketCondition>(); } }
	public override bool IsBitValidAtStartCondition { get { return true; } }
	/// <summary>
	/// Eight bits per packet matches the single "Data bytes" field, which spans the whole packet.
	/// </summary>
	public override IProtocolPacketLengthRecogniser PacketLength { get { return new ProtocolPacketLengthRecogniser(8, "SerialDecoding.Tag_DataBits"); } }
	public override bool ShowStartCondition { get { return false; } }
	public override bool ShowEndCondition { get { return false; } }
	public override int NumBitsDelayAfterStart { get { return 0; } }
	/// <summary>
	/// "Data" is the only packet type, and GetPacketFields compares against this exact string.
	/// </summary>
	public override List<string> PacketTypes { get { List<string> result = new List<string>(); result.Add("Data"); return result; } }
	public override List<string> PacketsFollowingStartCondition { get { return new List<string>(); } }
	/// <summary>
	/// The key "Data bytes" equals the field name built in GetPacketFields, which ties the field's
	/// value to this hex column.
	/// </summary>
	public override Dictionary<string, IProtocolTableColumn> TableColumns { get { Dictionary<string, IProtocolTableColumn> packetColumns = new Dictionary<string, IProtocolTableColumn>(); ProtocolTableColumn dataBytesColumn = new ProtocolTableColumn(SerialDisplayFormat.Hexx, true); packetColumns.Add("Data bytes", dataBytesColumn); return packetColumns; } }

	public override List<string> GetPossibleNextPacketTypes(string packetName)
	{
		// No packet type is ever listed as following another, whatever name is passed.
		return new List<string>();
	}

	public override List<IProtocolPacketField> GetPacketFields(string packetName)
	{
		List<IProtocolPacketField> fields = new List<IProtocolPacketField>();
		// Any name other than "Data", including null, falls through and yields an empty field
		// list.
		if (packetName == "Data")
		{
			List<string> packetsFollowing = new List<string>();
			List<string> fieldsFollowing = new List<string>();
			List<string> bytesFollowing = new List<string>();
			List<int> bytesIgnore = new List<int>();
			// Data bytes:
			ProtocolPacketField dataBytesField = new ProtocolPacketField(
				"Data bytes",
				-1,
				null,
				false,
				true,
				fieldsFollowing,
				"",
				packetsFollowing,
				"",
				true,
				new PacketFieldEndDefinition(bytesFollowing, -1, false),
				new PacketFieldInterspaceDefinition(-1, -1, -1),
				new PacketFieldIgnoreBitsDefinition(-1, bytesIgnore),
				new PacketFieldVariableLengthRecogniser("", ""),
				"");
			fields.Add(dataBytesField);
		}
		return fields;
	}

	public override int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField)
	{
		// Every field length query gets 0, whatever field is passed.
		return 0;
	}

	public override void Initialize()
	{
	}

	public override void UpdateSettings(bool bitsInverted)
	{
	}

	public override Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings()
	{
		// Null is returned instead of an empty dictionary.
		return null;
	}

	public override void UpdateAdditionalSetting(string refId, int newValueIndex)
	{
	}

	public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes)
	{
		// Null is returned whatever packet id, error id and bytes are passed.
		return null;
	}
}
