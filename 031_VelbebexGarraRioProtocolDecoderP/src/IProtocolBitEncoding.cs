using System.Text;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    #region Protocol Bit Encoding
    /// <summary>
    /// The Protocol Bit Encoding
    /// </summary>
    public interface IProtocolBitEncoding
    {
        /// <summary>
        /// The bit encoding of the protocol
        /// </summary>
        SerialBitEncoding BitEncoding { get;}
    }

    /// <summary>
    /// Data structure for Serial Bit Encoding
    /// </summary>
    public enum SerialBitEncoding : byte
    {
        /// <summary> High is a 1, low is a 0 </summary>
        NRZLevel,
        /// <summary> If high changes to low requires a pulse, then it is a 1, else it is a zero </summary>
        NRZMark,
        /// <summary> If low changes to high requires a pulse, then it is a 1, else it is a zero </summary>
        NRZSpace,
        /// <summary> LevelLow becomes a 1, LevelHigh becomes a 0 </summary>
        NRZInverse,
        /// <summary> LevelLow becomes a 0, LevelHigh becomes a 1 </summary>
        NRZInverted,
        /// <summary> Pulse width modulated value (use period -> 75% or 25%) </summary>
        PulseWidthModulated,
        /// <summary> Pulse is always 50%, a pulse could be 50% or 100%-50% </summary>
        RZ,
        // Other spellings the decoder plug-ins use: level NRZ; NRZ-S (USB NRZI, a 0 is a change);
        // pulse-width bits (both plug-ins define BitTransformations); bipolar return-to-zero.
        AsyncNRZ = NRZLevel, NRZ = NRZLevel, Nrz = NRZLevel, HighIsOne = NRZLevel, Binary = NRZLevel, Uart = NRZLevel, Bit1Rep0 = NRZLevel,
        NRZFirstBitLow = NRZSpace,
        ManchesterAtSampleClockFrequency = PulseWidthModulated, OpenDrain = PulseWidthModulated,
        StandardUART_Output_AsserHigh = RZ,
    }
    #endregion
}
