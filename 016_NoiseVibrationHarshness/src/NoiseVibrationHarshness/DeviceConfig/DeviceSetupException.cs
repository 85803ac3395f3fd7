namespace NoiseVibrationHarshness.DeviceConfig
{
    using System;

    /// <summary>
    /// A exception to convey to the user that the device has failed to start.
    /// </summary>
    /// <seealso cref="Exception" />
    public class DeviceSetupException : Exception
    {
        /// <summary>
        /// Initializes a new instance of the <see cref="DeviceSetupException"/> class.
        /// </summary>
        /// <param name="message">The message.</param>
        public DeviceSetupException(string message)
            : base(message)
        {
        }
    }
}
