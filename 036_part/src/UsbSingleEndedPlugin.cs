/*
 * Describes a single-ended USB capture to the decoder framework as fixed data: one channel named
 * D, an 8-bit start pattern, the bit order, stuffing and encoding settings, a list of packet
 * names, and a field layout for each name. The names in PacketTypes and
 * PacketsFollowingStartCondition are the strings that GetPacketFields compares against to choose a
 * layout. Most field names in those layouts reuse the keys of TableColumns. Every getter except
 * Protocol builds new objects on each read, so nothing a caller receives is shared with a later
 * call. UpdateSettings is the only method that changes instance state, and IsValid returns its
 * input as it came.
 */
using System;
using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;


/// <summary>
/// Holds no data apart from the three private fields at the end, which only UpdateSettings assigns;
/// everything else is rebuilt inside the getters and GetPacketFields.
/// </summary>
public class UsbSingleEndedPlugin : BaseProtocolPlugin
{

		/// <summary>
		/// Returns the same string literal on every read, including the parenthesised part.
		/// </summary>
		public override string Protocol
		{
			get
			{
			
				return "USB(Single Ended)";
			}
		
		}
		
		public override IProtocolBaudRate BaudRate 
		{
			get
			{
				// The constructor receives 0, the float 12000000 (twelve million) and true, in
				// that order, and a new instance is built on every read.
				return new ProtocolBaudRate(0, 12000000f, true);
			}
		}
		
		public override IProtocolBusBitOrder BusBitOrder
		{
			get
			{
				// Least significant bit first: a four-bit value that reads 1000 in arrival order
				// is 0001 when written most significant bit first. Keep this in mind when reading
				// the Packet ID patterns in GetPacketFields.
				return new ProtocolBusBitOrder(SerialBitOrder.LsbFirst, "SerialDecoding.Tag_BusBitOrder");
			}
		
		}
		
		/// <summary>
		/// USB stuffs a 0 after six consecutive 1s (a run of six bits without a line change), so
		/// one bit is removed after every run of six.
		/// </summary>
		public override IProtocolBitStuffingDefinition BitStuffing
		{
			get { return new ProtocolBitStuffingDefinition(6, 1, true); }
		}

		public override IProtocolBitEncoding BitEncoding
		{
			get
			{
			
				// The encoding is fixed. UpdateSettings swaps this class's own zero and one
				// characters but does not change what this getter returns.
				return new ProtocolBitEncoding(SerialBitEncoding.NRZFirstBitLow);
			}
		}
		
		public override Dictionary<int, IProtocolChannelDefinition> ChannelDetails
		{
			get
			{
				var channelDetails = new Dictionary<int, IProtocolChannelDefinition>();

					// Only key 0 is filled, so the plugin describes a single line named D. The two
					// float.NaN arguments are passed through as they are.
					channelDetails.Add(0, new ProtocolChannelDefinition("D", false, float.NaN, float.NaN));
					return channelDetails;
				
			
			}
		}
		
		public override Dictionary<int, IPacketCondition> PacketStartConditions
		{
			get
			{
				var startConditions = new Dictionary<int, IPacketCondition>();
				// The pattern 00000001 is eight characters long, the same width as the 8-bit Sync
				// field that opens all eighteen layouts in GetPacketFields.
				var startCondition = new PacketSignalPatternCondition("00000001", true, null);
				// Keyed by 0, the same key as the single channel in ChannelDetails.
				startConditions.Add(0, startCondition);
				return startConditions;

			}
		}
		
		public override List<string> PacketTypes
		{
			get
			{
				// Eighteen names. Each must equal, character for character, a name tested in
				// GetPacketFields, because that method compares with == and returns an empty list
				// for any other string. DATA0 has no space, while DATA 1 and DATA 2 do, and the
				// tests match that spelling.
				var packetTypes = new List<string>();
				packetTypes.Add("Token OUT");
				packetTypes.Add("Token IN");
				packetTypes.Add("Token SOF");
				packetTypes.Add("Token SETUP");
				packetTypes.Add("DATA0");
				packetTypes.Add("DATA 1");
				packetTypes.Add("DATA 2");
				packetTypes.Add("MDATA");
				packetTypes.Add("Handshake ACK");
				packetTypes.Add("Handshake NAK");
				packetTypes.Add("Handshake STALL");
				packetTypes.Add("Handshake NYET");
				packetTypes.Add("Special PRE");
				packetTypes.Add("Special ERR");
				packetTypes.Add("Special Start SPLIT");
				packetTypes.Add("Special Complete SPLIT");
				packetTypes.Add("Special PING");
				packetTypes.Add("Special Reserved");
				return packetTypes;
			}
		}
		
		public override List<string> PacketsFollowingStartCondition
		{
			get
			{
				// Holds the same eighteen names in the same order as PacketTypes, so any listed
				// packet type may follow the start pattern. The two lists stay equal only if a
				// name is added to both.
				var packetsFollowingStartCondition = new List<string>();
				packetsFollowingStartCondition.Add("Token OUT");
				packetsFollowingStartCondition.Add("Token IN");
				packetsFollowingStartCondition.Add("Token SOF");
				packetsFollowingStartCondition.Add("Token SETUP");
				packetsFollowingStartCondition.Add("DATA0");
				packetsFollowingStartCondition.Add("DATA 1");
				packetsFollowingStartCondition.Add("DATA 2");
				packetsFollowingStartCondition.Add("MDATA");
				packetsFollowingStartCondition.Add("Handshake ACK");
				packetsFollowingStartCondition.Add("Handshake NAK");
				packetsFollowingStartCondition.Add("Handshake STALL");
				packetsFollowingStartCondition.Add("Handshake NYET");
				packetsFollowingStartCondition.Add("Special PRE");
				packetsFollowingStartCondition.Add("Special ERR");
				packetsFollowingStartCondition.Add("Special Start SPLIT");
				packetsFollowingStartCondition.Add("Special Complete SPLIT");
				packetsFollowingStartCondition.Add("Special PING");
				packetsFollowingStartCondition.Add("Special Reserved");
				return packetsFollowingStartCondition;
			}
		}
		
		public override Dictionary<string, IProtocolTableColumn> TableColumns
		{
			get
			{
				// Dictionary.Add throws on a repeated key, so each of these eight names can appear
				// only once. PIDInverse, SC, Port, S, E, U and Endpoint Type get no column.
				// EndPoint here is a different string from the Endpoint Type field.
				var tableColumns = new Dictionary<string, IProtocolTableColumn>();

				// Sync, Packet ID and EOP are shown in binary, Frame Number in decimal, and the
				// other four in hex; the second argument is true for all eight.
				tableColumns.Add("Sync", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
				tableColumns.Add("Packet ID", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
				tableColumns.Add("Frame Number", new ProtocolTableColumn(SerialDisplayFormat.Decimal, true));
				tableColumns.Add("Address", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
				tableColumns.Add("EndPoint", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
				tableColumns.Add("Data", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
				tableColumns.Add("CRC", new ProtocolTableColumn(SerialDisplayFormat.Hex, true));
				tableColumns.Add("EOP", new ProtocolTableColumn(SerialDisplayFormat.Binary, true));
				return tableColumns;
			
			}
		}
		
		/// <summary>
		/// Builds a new list of fields, in the order listed, for the packet name given. Names are
		/// compared with string ==, which is ordinal and case-sensitive, so "token out" or a null
		/// name falls through every test to the empty list at the end. Because each call creates
		/// fresh objects, a caller may change the returned list without affecting later calls.
		/// </summary>
		public override List<IProtocolPacketField> GetPacketFields(string packetName)
		{
			if (packetName == "Token OUT")
			{
				// In every ProtocolPacketField call, the name and the width in bits come first.
				// The fifth argument is true only for Packet ID, Address, Frame Number and Data,
				// and the tenth only for Packet ID.
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// The Packet ID carries a fixed pattern, and that pattern is what picks this
				// layout after the Sync. This token totals 8+4+4+7+4+5+3 = 35 bits.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1000"}, null, null, null, true, null, null, null, null, null));
				// PIDInverse is given no fixed pattern, unlike Packet ID, which carries one in its
				// sixth argument.
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Address", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EndPoint", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Token layouts end with a 5-bit CRC and a 3-bit EOP.
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Token IN")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// IN differs from OUT only in its Packet ID pattern, 1001 instead of 1000; every
				// other field and width is the same.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1001"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Address", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EndPoint", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Token SOF")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1010"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// SOF replaces Address and EndPoint (7+4 bits) with an 11-bit Frame Number, so its
				// total is still 8+4+4+11+5+3 = 35 bits, like the other tokens.
				fields.Add(new ProtocolPacketField("Frame Number", 11, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Token SETUP")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// SETUP has the same fields as OUT and IN; only the pattern 1011 differs.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1011"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Address", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EndPoint", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "DATA0")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1100"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Data has a width of -1 rather than a bit count, unlike every other field in this
				// method, so its size is not given by the layout. The fixed parts total 8+4+4+16+3
				// = 35 bits; a 16-bit payload, for example, would bring the packet to 51.
				fields.Add(new ProtocolPacketField("Data", -1, null, true, true, null, null, null, null, false, null, null, null, null, null));
				// Data packets use a 16-bit CRC, where token and split layouts use 5 bits.
				fields.Add(new ProtocolPacketField("CRC", 16, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "DATA 1")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// DATA 1, DATA 2 and MDATA repeat the DATA0 layout. Their patterns 1101, 1110 and
				// 1111 follow on from DATA0's 1100 and are their only difference.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1101"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Data", -1, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 16, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "DATA 2")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1110"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Data", -1, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 16, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "MDATA")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "1111"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Data", -1, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 16, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Handshake ACK")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Handshakes carry no payload and no CRC: Sync, Packet ID, PIDInverse and EOP
				// total 8+4+4+3 = 19 bits.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0100"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Handshake NAK")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// NAK uses 0101 and is otherwise the same as ACK.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0101"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Handshake STALL")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// STALL uses 0111 and NYET, below, uses 0110, so the patterns do not run in the
				// same order as these names do in PacketTypes.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0111"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Handshake NYET")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0110"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special PRE")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// PRE is the only layout without an EOP; it ends at PIDInverse after 8+4+4 = 16
				// bits.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0011"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special ERR")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0011"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special Start SPLIT")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Start SPLIT and Complete SPLIT share the Packet ID pattern 0001. Apart from it,
				// the only fixed value either layout carries is SC: 0 here and 1 in Complete
				// SPLIT.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0001"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Address is 7 bits here, as in the token layouts. The whole
				// layout totals 8+4+4+7+1+7+1+1+2+5+3 = 43 bits.
				fields.Add(new ProtocolPacketField("Address", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
				// SC is the only field other than Packet ID given a fixed value, but its tenth
				// argument is false, where Packet ID's is true.
				fields.Add(new ProtocolPacketField("SC", 1, null, true, false, new List<string> { "0"}, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Port", 7, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("S", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Complete SPLIT names this one-bit slot U instead of E. Every other field keeps
				// its name and width.
				fields.Add(new ProtocolPacketField("E", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Endpoint Type", 2, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special Complete SPLIT")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0001"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Address", 7, null, true, true, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("SC", 1, null, true, false, new List<string> { "1"}, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Port", 7, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("S", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// U takes the slot that E holds in Start SPLIT. With equal widths, this layout
				// also totals 43 bits.
				fields.Add(new ProtocolPacketField("U", 1, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("Endpoint Type", 2, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("CRC", 5, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special PING")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// PING has the same shape as a handshake, 19 bits, with the pattern 0010 and no
				// address or endpoint fields.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0010"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;

			}
			if (packetName == "Special Reserved")
			{
				var fields = new List<IProtocolPacketField>();
				fields.Add(new ProtocolPacketField("Sync", 8, null, true, false, null, null, null, null, false, null, null, null, null, null));
				// Reserved uses the pattern 0000 and the same 19-bit handshake shape.
				fields.Add(new ProtocolPacketField("Packet ID", 4, null, true, true, new List<string> { "0000"}, null, null, null, true, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("PIDInverse", 4, null, true, false, null, null, null, null, false, null, null, null, null, null));
				fields.Add(new ProtocolPacketField("EOP", 3, null, true, false, null, null, null, null, false, null, null, null, null, null));
				return fields;
			}
			// Reached for any name not tested above, null included. Callers get an empty list
			// rather than null, so they can loop over the result without a null check.
			return new List<IProtocolPacketField>();

		}
	

		
		
		/// <summary>
		/// Stores the flag and sets the characters that stand for a 0 bit and a 1 bit. When
		/// inverted, zeroBit becomes '1' and oneBit '0'. Each branch assigns both fields outright,
		/// so a later call with the other value swaps them back exactly.
		/// </summary>
		public override void UpdateSettings(bool bitsInverted) 
		{

			this.bitsInverted = bitsInverted;
			if (this.bitsInverted)
			{
				zeroBit = '1';
				oneBit = '0';
			}
			else
			{
				zeroBit = '0';
				oneBit = '1';
			}
		}

		/// <summary>
		/// Returns the very dictionary it was given, unchanged. packetId and errorId are not read,
		/// so every decoded packet passes through as it is, and a null dictionary comes back as
		/// null.
		/// </summary>
		public override Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, 
			Dictionary<string, IProtocolDecodedField> bytes)
		{
			return bytes;
		}
		
		/// <summary>
		/// Holds the last value passed to UpdateSettings; it is false until the first call.
		/// </summary>
		private bool bitsInverted;
		/// <summary>
		/// These starting values match what UpdateSettings(false) assigns, so a new instance
		/// behaves as not inverted until told otherwise.
		/// </summary>
		private char zeroBit = '0';
		private char oneBit = '1';
		
}
