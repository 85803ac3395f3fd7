namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Bus Bit Order
    /// <summary>
    /// Data structure for Protocol Bus Bit Order
    /// </summary>
    public interface IProtocolBusBitOrder
    {
        /// <summary>
        /// Bit order of the packet bits. The bit order of individual fields can be set on specific fields
        /// </summary>
        SerialBitOrder BitOrder { get; }

        /// <summary>
        /// Settings label to show this definition with
        /// </summary>
        string ShowInAdvancedSettings { get; }
    }

    /// <summary>
    /// Data structure for Serial Bus Bit Order
    /// </summary>
    public enum SerialBitOrder : byte
    {
        /// <summary> Least significant bit comes first in a bus </summary>
        LSB,
        /// <summary> Most significant bit comes first in a bus</summary>
        MSB,
        // Other spellings the decoder plug-ins use for the same two orders.
        MsbFirst = MSB, MSBFirst = MSB,
        LsbFirst = LSB, LSBFirst = LSB, LsBitFirst = LSB, LeastSignificantBitFirst = LSB, Lsb = LSB
    }
    #endregion
}
