using System;

namespace Velbebex.GarraRio.ProtocolDecoderPlugins
{
    /// <summary>
    /// Definition of Protocol Baud Rate
    /// </summary>
    [Serializable]
    public class ProtocolBaudRate : IProtocolBaudRate
    {
        /// <summary>
        /// The index of the baud rate channel, if the baud rate is variable
        /// </summary>
        public int BaudRateChannelIndex { get; private set; }

        /// <summary>
        /// The speed of the baud rate signal, if the baud rate is fixed; otherwise NaN
        /// </summary>
        public float Speed { get; private set; }

        /// <summary>
        /// Whether the baud rate is fixed
        /// </summary>
        public bool IsFixedBaudRate { get; private set; }

        /// <summary>Create protocol baud rate with a variable baud rate set using a reference channel</summary>
        /// <param name="baudRateChannelIndex">The index of the channel used for the baud rate reference</param>
        /// <param name="isFixedBaudRate">Whether the baud rate is fixed in the protocol</param>
        public ProtocolBaudRate(int baudRateChannelIndex, bool isFixedBaudRate)
        {
            // This overload has no speed, so Speed is set to NaN. Consumers can test Speed for NaN
            // to tell that the rate comes from the reference channel. IsFixedBaudRate is still
            // taken from the caller rather than derived from the constructor used.
            BaudRateChannelIndex = baudRateChannelIndex;
            Speed = float.NaN;
            IsFixedBaudRate = isFixedBaudRate;
        }

        /// <summary>Create a protocol baud rate with a fixed baud rate</summary>
        /// <param name="baudRateChannelIndex">The index of the channel used for the baud rate reference</param>
        /// <param name="speed">The speed</param>
        /// <param name="isFixedBaudRate">Whether the baud rate is fixed in the protocol</param>
        public ProtocolBaudRate(int baudRateChannelIndex, float speed, bool isFixedBaudRate)
        {
            // This overload stores the given speed unchecked. A zero, negative or NaN speed is
            // kept as passed.
            BaudRateChannelIndex = baudRateChannelIndex;
            Speed = speed;
            IsFixedBaudRate = isFixedBaudRate;
        }
    }
}
