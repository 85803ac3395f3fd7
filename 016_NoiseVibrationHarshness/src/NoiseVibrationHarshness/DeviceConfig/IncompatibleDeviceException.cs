namespace NoiseVibrationHarshness.DeviceConfig
{
    using System;
    using MelnoZa.Common.Properties;

    /// <summary>
    /// Exception for incompatible device.
    /// </summary>
    public class IncompatibleDeviceException : Exception
    {
        /// <summary>
        /// The message is read from resources once, when the type is first used, and is shared by
        /// every instance.
        /// </summary>
        private static readonly string exceptionMessage = Resources.IncompatableDeviceException_Message;

        /// <summary>
        /// Initializes a new instance of the <see cref="IncompatibleDeviceException"/> class.
        /// </summary>
        public IncompatibleDeviceException()
            : base(exceptionMessage)
        {
        }
    }
}
