using System.Collections.Generic;
using Velbebex.GarraRio.ProtocolDecoderPlugins;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Packet Field
    /// <summary>
    /// The Protocol Packet Field
    /// </summary>
    public interface IProtocolPacketField
    {
        /// <summary>
        /// The field name or '%' if skipping data
        /// </summary>
        string FieldName { get; }

        /// <summary>
        /// The number bits for the field, -1 = dynamic length field, positive value on specified number of bits, -0 = dynamic length field, negative value invert bit count to get number of bits
        /// </summary>
        int BitCount { get; }

        /// <summary>
        /// The bit order within the field to use for values (e.g. some fields require MSB, some LSB)
        /// </summary>
        System.Nullable<SerialBitOrder> BitOrder { get; }

        /// <summary>
        /// Whether the field is included when trimming stuffed bits(e.g. CRC field is static and is not subject to removing stuffed bits, so IsInvolvedinStuffing = false in that definition)
        /// </summary>
        bool IsInvolvedinStuffing { get; }

        /// <summary>
        /// Whether to display the field in graph
        /// </summary>
        bool DisplayInGraph { get; }

        /// <summary>
        /// The recogniser pattern list for a variable length packet type
        /// </summary>
        List<string> PacketRecognisers { get; }

        /// <summary>
        /// The field that the BitCount is dependent on, or null if field is of fixed length
        /// </summary>
        string LengthDependsOnField { get; }

        /// <summary>
        /// The field value that the field gets recognised if it equals this number
        /// </summary>
        string MappedField { get; }

        /// <summary>
        /// The field has the topmost priority in the mapping process
        /// </summary>
        bool TopPriorityField { get; }

        /// <summary>
        /// The field(s) to save the value to (e.g. CAN identifier = BST_StandardIdentifier, hexvalue to be shown in "Identifier" column, plus be used as value in TextFileLog etc.)
        /// </summary>
        List<string> MappedColumns { get; }

        /// <summary>
        /// Stop Condition Definition for the field, if present
        /// </summary>
        IPacketFieldEndDefinition EndCondition { get; }

        /// <summary>
        /// Interspace Definition for the field, if present
        /// </summary>
        IPacketFieldInterspaceDefinition InterspaceDefinition { get; }

        /// <summary>
        ///  Validity Definition for the field, if present
        /// </summary>
        IPacketFieldValidityDefinition ValidityDefinition { get; }

        /// <summary>
        /// Variable length field recogniser, if present
        /// </summary>
        IPacketFieldVariableLengthRecogniser VariableLengthRecogniser { get; }

        /// <summary>
        /// The advanced settings group label or null
        /// </summary>
        string ShowInAdvancedSettings { get; }
    }
    #endregion
}
