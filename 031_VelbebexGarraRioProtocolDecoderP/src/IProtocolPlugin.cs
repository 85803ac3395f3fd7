/*
 * Defines what a protocol decoder plugin must supply: bus timing, channels, bit encoding, packet
 * start, end and validity conditions, packet types with their field layouts, and table columns,
 * plus hooks for settings and for validating decoded fields. BaseProtocolPlugin implements it,
 * leaving the protocol-specific members abstract and giving defaults for the rest.
 */
using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Interface to protocol plugin
    /// </summary>
    public interface IProtocolPlugin
    {
        #region Properties
        string Protocol { get; }
        
        IProtocolBaudRate BaudRate { get; }
        
        IProtocolBusBitOrder BusBitOrder { get; }
        
        IProtocolBitEncoding BitEncoding { get; }
        
        /// <summary>
        /// Null in the base class when no waveform translation is needed.
        /// </summary>
        IProtocolBitEncodingTransformation BitTransformations { get; }

        IProtocolInvertPacketSettings InvertPacketBits { get;  }
        
        /// <summary>
        /// Null in the base class when no stuffed bits are removed.
        /// </summary>
        IProtocolBitStuffingDefinition BitStuffing { get; }

        Dictionary<int, IProtocolChannelDefinition> ChannelDetails { get; }
        
        IProtocolReferenceChannelDefinition ReferenceChannelDefinition { get; }
        
        Dictionary<int, IPacketCondition> BitValidConditions { get; }
        
        Dictionary<int, IPacketCondition> PacketStartConditions { get; }
        
        Dictionary<int, IPacketCondition> PacketEndConditions { get; }
        
        bool IsBitValidAtStartCondition { get; }
        
        /// <summary>
        /// The base default has a BitCount of 0 and an empty settings label.
        /// </summary>
        IProtocolPacketLengthRecogniser  PacketLength { get; }
        
        bool  ShowStartCondition { get; }
        
        bool  ShowEndCondition { get; }
    
        int   NumBitsDelayAfterStart { get; }
        
        List<string> PacketTypes { get; }
        
        List<string>  PacketsFollowingStartCondition { get; }
        
        Dictionary<string, IProtocolTableColumn>   TableColumns { get; }

        #endregion Properties

        #region Methods

        List<string> GetPossibleNextPacketTypes(string packetName);
        
        List<IProtocolPacketField> GetPacketFields(string packetName);
        
        int GetPacketFieldLength(string refFieldName, IProtocolDecodedField refField);
        
        void Initialize();
        
        void UpdateSettings(bool bitsInverted);

        /// <summary>
        /// The base default returns null, not an empty dictionary, so callers must allow for null.
        /// </summary>
        Dictionary<string, IProtocolAdditionalSetting> GetAdditionalSettings();
        
        void UpdateAdditionalSetting(string refId, int newValueIndex);

        /// <summary>
        /// Takes the packet's decoded fields keyed by name and returns the validated set.
        /// </summary>
        Dictionary<string, IProtocolDecodedField> IsValid(string packetId, string errorId, Dictionary<string, IProtocolDecodedField> bytes);
        #endregion Methods
    }
}
