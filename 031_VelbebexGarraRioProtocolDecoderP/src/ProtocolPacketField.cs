using System;
using System.Collections.Generic;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// A Protocol Packet Field
    /// </summary>
    [Serializable]
    public class ProtocolPacketField : IProtocolPacketField
    {
        #region IProtocolPacketField
        /// <summary>
        /// The field name or '%' if skipping data
        /// </summary>
        public string FieldName { get; private set; }

        /// <summary>
        /// The number of bits for the field, -1 = dynamic length field, positive value on specified number of bits, -0 = dynamic length field, negative value invert bit count to get number of bits
        /// </summary>
        public int BitCount { get; private set; }

        /// <summary>
        /// The bit order within the field to use for values (e.g. some fields require MSB, some LSB)
        /// </summary>
        public Nullable<SerialBitOrder> BitOrder { get; private set; }

        /// <summary>
        /// Whether the field is included when trimming stuffed bits(e.g. CRC field is static and is not subject to removing stuffed bits, so IsInvolvedinStuffing = false in that definition)
        /// </summary>
        public bool IsInvolvedinStuffing { get; private set; }

        /// <summary>
        /// Whether to display the field in graph
        /// </summary>
        public bool DisplayInGraph { get; private set; }

        /// <summary>
        /// The recogniser pattern list for a variable length packet type
        /// </summary>
        public List<string> PacketRecognisers { get; private set; }

        /// <summary>
        /// The field that the BitCount is dependent on, or null if field is of fixed length
        /// </summary>
        public string LengthDependsOnField { get; private set; }

        /// <summary>
        /// The field values get recognised if they equal this value
        /// </summary>
        public string MappedField { get; private set; }

        /// <summary>
        /// The field has the topmost priority in the mapping process
        /// </summary>
        public bool TopPriorityField { get; private set; }

        /// <summary>
        /// The field(s) to save the value to (e.g. CAN identifier = BST_StandardIdentifier, hexvalue to be shown in "Identifier" column, plus be used as value in TextFileLog etc.)
        /// </summary>
        public List<string>  MappedColumns { get; private set; }

        /// <summary>
        /// Stop Condition Definition for the field, if present
        /// </summary>
        public IPacketFieldEndDefinition EndCondition { get; private set; }

        /// <summary>
        /// Interspace Definition for the field, if present
        /// </summary>
        public IPacketFieldInterspaceDefinition InterspaceDefinition { get; private set; }

        /// <summary>
        ///  Validity Definition for the field, if present
        /// </summary>
        public IPacketFieldValidityDefinition ValidityDefinition { get; private set; }

        /// <summary>
        /// Variable length field recogniser, if present
        /// </summary>
        public IPacketFieldVariableLengthRecogniser VariableLengthRecogniser { get; private set; }

        /// <summary>
        /// The advanced settings group label or null
        /// </summary>
        public string ShowInAdvancedSettings { get; private set; }
        #endregion

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="fieldName">The field name or '%' if skipping data</param>
        /// <param name="bitCount">-1 = dynamic length field, positive value on specified number of bits, -0 = dynamic length field, negative value invert bit count to get number of bits</param>
        /// <param name="isInvolvedinStuffing">Whether the field is included when trimming stuffed bits (e.g. CRC field is static and is not, subsequently independent of stuff definition)</param>
        /// <param name="bitOrder">Bit order within field to use for values (e.g. some fields require MSB, some LSB)</param>
        /// <param name="displayInGraph">Whether to display the field in graph</param>
        /// <param name="recognisers">Recogniser pattern list for variable length packet type</param>
        /// <param name="lenDependsOn">Field that the BitCount is dependent on, or empty</param>
        /// <param name="mappedColumns">The field(s) to save the value to (e.g. CAN identifier = BST_StandardIdentifier, hexvalue to be shown in "Identifier" column, plus be used as value in TextFileLog etc.)</param>
        /// <param name="mappedField">The field values get recognised if they equal this value</param>
        /// <param name="topPriorityField">Priority in the mapping process</param>
        /// <param name="endCondition">Stop Condition Definition</param>
        /// <param name="interspaceDefinition">Interspace Definition</param>
        /// <param name="validityDefinition">Validity Definition</param>
        /// <param name="variableRecogniser">Variable length field recogniser</param>
        /// <param name="showInAdvancedSettings">The advanced settings group label or null</param>
        public ProtocolPacketField(string fieldName, int bitCount = -1, Nullable<SerialBitOrder> bitOrder = null, bool isInvolvedinStuffing = false, bool displayInGraph = true, List<string> recognisers = null, string lenDependsOn = null, List<string> mappedColumns = null, string mappedField = null, bool topPriorityField = false, IPacketFieldEndDefinition endCondition = null, IPacketFieldInterspaceDefinition interspaceDefinition = null, IPacketFieldValidityDefinition validityDefinition = null, IPacketFieldVariableLengthRecogniser variableRecogniser = null, string showInAdvancedSettings = null)
        {
            // Only the name is required. Every other argument has a default: BitCount is -1,
            // meaning dynamic length; BitOrder is null, so no field-specific order is set; the
            // field is not involved in stuffing and is shown in the graph. All the reference-type
            // arguments default to null, so consumers must handle null lists and definitions. A
            // name of '%' marks skipped data.
            FieldName = fieldName;
            // BitCount follows the sign convention in the summary: a positive value is a fixed
            // number of bits, and a negative value is negated to get the bit count. Because C# has
            // no negative zero for int, "-0" is the same value as 0. That leaves -1 and 0 as the
            // only ways to ask for a dynamic length, and a plugin cannot use -1 to mean a one-bit
            // field. For example, -8 gives eight bits.
            BitCount = bitCount;
            // A null bit order leaves the bus bit order from BusBitOrder in effect for this field.
            BitOrder = bitOrder;
            IsInvolvedinStuffing = isInvolvedinStuffing;
            DisplayInGraph = displayInGraph;
            // The recogniser and mapped column lists are stored by reference, so later changes by
            // the caller show through PacketRecognisers and MappedColumns.
            PacketRecognisers = recognisers;
            // A null value here marks a fixed-length field, according to the LengthDependsOnField
            // summary. The default is null.
            LengthDependsOnField = lenDependsOn;
            EndCondition = endCondition;
            MappedColumns = mappedColumns;
            MappedField = mappedField;
            TopPriorityField = topPriorityField;
            InterspaceDefinition = interspaceDefinition;
            // ValidityDefinition accepts either a trim definition or an ignore-bits definition.
            // Their HideField values are fixed at true and false respectively.
            ValidityDefinition = validityDefinition;
            VariableLengthRecogniser = variableRecogniser;
            ShowInAdvancedSettings = showInAdvancedSettings;
        }
    }
}
