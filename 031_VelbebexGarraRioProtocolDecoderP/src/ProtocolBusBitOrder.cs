using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Bus Bit Order
    /// </summary>
    [Serializable]
    public class ProtocolBusBitOrder : IProtocolBusBitOrder
    {
        /// <summary>
        /// Bus bit order of packet bits. The bit order of bits within fields (e.g. HighByte/LowByte, Address, Text fields (e.g. USERNAME) etc.) can be set on specific fields
        /// </summary>
        public SerialBitOrder BitOrder { get; private set; }

        /// <summary>
        /// Settings group to show this setting in or empty
        /// </summary>
        public string ShowInAdvancedSettings { get; private set; }

        /// <summary>Create protocol bus bit order</summary>
        /// <param name="bitOrder">The bit order of the data packets</param>
        /// <param name="showinAdvancedSettings">Settings group to show this setting in</param>
        public ProtocolBusBitOrder(SerialBitOrder bitOrder, string showinAdvancedSettings)
        {
            // The bus bit order applies to the whole packet, and each field's BitOrder can
            // override it.
            BitOrder = bitOrder;
            // The group name is stored unchecked, so null and empty are both kept as given.
            ShowInAdvancedSettings = showinAdvancedSettings;
        }
    }
}
