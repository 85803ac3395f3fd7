using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Base class for protocol plugins. This class provides virtual implementations/default values for optional items.
    /// </summary>
    public abstract class BaseProtocolPlugin : IProtocolPlugin
    {
        /// <summary>
        /// The name of the protocol, used in displays and for selection
        /// </summary>
        public abstract string Protocol { get; }

        /// <summary>
        /// The baud rate of the protocol, can be fixed value, range or NaN if baud rate selection is not applicable (e.g. clock is incorporated with protocol)
        /// </summary>
        public abstract IProtocolBaudRate BaudRate { get; }

        /// <summary>
        /// Bus bit order of packet bits. The bit order of bits within fields (e.g. HighByte/LowByte, Address, Text fields (e.g. USERNAME) etc.) can be set on specific fields
        /// </summary>
        public virtual IProtocolBusBitOrder BusBitOrder { get { return new ProtocolBusBitOrder(SerialBitOrder.MSB, "SerialDecoding.Tag_BusBitOrder"); } }

        /// <summary>
        /// The method of encoding data bits onto the wire
        /// </summary>
        public abstract IProtocolBitEncoding BitEncoding { get; }

        /// <summary>
        /// If protocol requires a translation of waveform to digital representation before decoding, definition of bit encoding and criteria.
        /// </summary>
        public virtual IProtocolBitEncodingTransformation BitTransformations { get { return null; } }

        /// <summary>
        /// Definition of whether bits can be inverted (applied for all following packets) by a decode command
        /// </summary>
        public virtual IProtocolInvertPacketSettings InvertPacketBits { get { return new ProtocolInvertPacketSettings(false); } }

        /// <summary>
        /// Definition of stuffed bit removal
        /// </summary>
        public virtual IProtocolBitStuffingDefinition BitStuffing { get { return null; } }

        /// <summary>
        /// Definition of the protocol channels, keyed by channel index
        /// </summary>
        public abstract Dictionary<int, IProtocolChannelDefinition> ChannelDetails { get; }

        /// <summary>
        /// Definition of whether there is an additional reference channel (e.g. a clock)
        /// </summary>
        public virtual IProtocolReferenceChannelDefinition ReferenceChannelDefinition { get { return null; } }

        /// <summary>
        /// Dictionary of conditions that determine whether a bit is valid
        /// </summary>
        public virtual Dictionary<int, IPacketCondition> BitValidConditions { get { return new Dictionary<int, IPacketCondition>(); } }

        /// <summary>
        /// Dictionary of specific packet start conditions that a packet appears on a bus
        /// </summary>
        public abstract Dictionary<int, IPacketCondition> PacketStartConditions { get; }

        /// <summary>
        /// Dictionary of specific packet end conditions
        /// </summary>
        public virtual Dictionary<int, IPacketCondition> PacketEndConditions{ get { return new Dictionary<int, IPacketCondition>(); } }

        /// <summary>
        /// Returns the fields for a packet description
        /// </summary>
        /// <param name="packetName">The packet name</param>
        /// <returns>The fields of the packet</returns>
        public abstract List<IProtocolPacketField> GetPacketFields(string packetName);

        /// <summary>
        /// Definition if packets should wait until a bit is valid at start of packet (if false, first bit that meets a start condition is considered valid!)
        /// </summary>
        public virtual bool IsBitValidAtStartCondition { get { return true; } }

        /// <summary>
        /// Definition of how the packet length is recognised from the raw data
        /// </summary>
        public virtual IProtocolPacketLengthRecogniser PacketLength { get { return new ProtocolPacketLengthRecogniser(0); } }

        /// <summary>
        /// Returns whether the start of a packet is indicated by a signal on next packet after current bytes. Some protocol do not have clear State information after packets, or packets do not have fields that recognise the end of packets
        /// (e.g. an Ack field, all bytes for the previous packet are read when a packet of the next type has a valid start)
        /// </summary>
        public virtual bool ShowStartCondition { get { return false; } }

        /// <summary>
        /// Returns whether the end of a packet is indicated by a signal on next packet after current bytes. Some protocol do not have clear State information after packets, or packets do not have fields that recognise the end of packets
        /// (e.g. an Ack field, all packets are read when one endcondition is achieved)
        /// </summary>
        public virtual bool ShowEndCondition { get { return false; } }

        /// <summary>
        /// Sometimes when a edge to mark the transition to the next packet type was detected, there is a delay until the header of field is there.
        /// In this case a delay after the packet start condition should be entered here to skip to where data should actually be
        /// </summary>
        public virtual int NumBitsDelayAfterStart { get { return 0; } }

        /// <summary>
        /// List of packet types.
        /// </summary>
        public abstract List<string> PacketTypes { get; }

        /// <summary>
        /// List of packets that need to contain a start condition definition to be a valid start
        /// </summary>
        public virtual List<string> PacketsFollowingStartCondition { get { return new List<string>(); } }

        /// <summary>
        /// The allowed next packets after a packet
        /// </summary>
        public virtual List<string> GetPossibleNextPacketTypes(string packetName) { return new List<string>(); }

        /// <summary>
        /// This method is used when the packet length is not prefixed in raw data at the specific packet length position, so there has to be a way to extract the packet length from decoded data.
        /// </summary>
        public virtual int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField) { return 0; }

        /// <summary>
        /// This method is called when the plugins decode settings initialisation is done. Can be used for a one-time functionality of a plugin to initialise specific settings.
        /// </summary>
        public virtual void Initialize() { }

        /// <summary>
        /// When decode option settings are accessed, this method is used to display additional settings for the plugin.
        /// </summary>
        /// <returns>A dictionary of ids to additional settings</returns>
        public virtual Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings() { return null; }

        /// <summary>Updates an additional setting</summary>
        /// <param name="refId">The id</param>
        /// <param name="newValueIndex">The new value</param>
        public virtual void UpdateAdditionalSetting(string refId, int newValueIndex) { }

        /// <summary>Updates the settings of the protocol</summary>
        /// <param name="bitsInverted">Whether to invert the raw data</param>
        public abstract void UpdateSettings(bool bitsInverted);

        /// <summary>Validates the decoded fields of a packet</summary>
        /// <param name="packetId">The packet id</param>
        /// <param name="errorId">The error id</param>
        /// <param name="bytes">The decoded fields of the packet</param>
        /// <returns>The validated fields</returns>
        public abstract Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes);

        /// <summary>
        /// Definition of the table columns that the plugin adds to the decoding table window
        /// </summary>
        public abstract Dictionary<string, IProtocolTableColumn> TableColumns { get;}
    }
}
