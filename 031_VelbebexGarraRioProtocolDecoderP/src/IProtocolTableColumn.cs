using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Table Column
    /// <summary>
    /// Data structure for Protocol Table Definition
    /// </summary>
    public interface IProtocolTableColumn
    {
        /// <summary>
        /// The digit display format
        /// </summary>
        SerialDisplayFormat DisplayFormat { get; }

        /// <summary>
        /// True if the property column is shown by default
        /// </summary>
        bool ShowByDefault { get; }
    }

    /// <summary>
    /// Data structure for Serial Display Format
    /// </summary>
    public enum SerialDisplayFormat : byte
    {
        /// <summary> Display in hex format </summary>
        Hex,
        /// <summary> Display in binary format </summary>
        Binary,
        /// <summary> Display in ASCII format </summary>
        ASCII,
        /// <summary> Display in Decimal format </summary>
        Decimal,
        /// <summary> Display as entered, without any formatting</summary>
        None,
        // Other spellings the decoder plug-ins use.
        Hexadecimal = Hex, Hexx = Hex, Unsigned = Decimal
    }
    #endregion
}
