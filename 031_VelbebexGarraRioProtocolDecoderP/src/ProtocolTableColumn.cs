using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Table Column
    /// </summary>
    [Serializable]
    public class ProtocolTableColumn : IProtocolTableColumn
    {
        /// <summary>
        /// How to display data in this column
        /// </summary>
        public SerialDisplayFormat DisplayFormat { get; private set; }
        /// <summary>
        /// Whether to show the column by default
        /// </summary>
        public bool ShowByDefault { get; private set; }

        /// <summary>Create a protocol table column shown by default in hexadecimal</summary>
        public ProtocolTableColumn() : this(SerialDisplayFormat.Hex, true) { }

        /// <summary>Create a protocol table column</summary>
        /// <param name="displayFormat">The enumeration for how to present data (digits or ascii etc)</param>
        /// <param name="showByDefault">Whether to show the column by default</param>
        public ProtocolTableColumn(SerialDisplayFormat displayFormat, bool showByDefault)
        {
            // A format of None shows the value as entered, with no hex, binary, ASCII or decimal
            // formatting.
            DisplayFormat = displayFormat;
            // This only sets whether the column starts visible.
            ShowByDefault = showByDefault;
        }
    }
}
