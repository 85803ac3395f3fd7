namespace Velbebex.Devices
{
    /// <summary>
    /// A  structure containing capabilities for a Velbebex scope
    /// </summary>
    public struct VelbebexDeviceCapabilities
    {
        /// <summary>
        /// The memory size for either the device or the device channel
        /// </summary>
        public readonly long MemoryLength;

        /// <summary>
        /// The maxiimum sampling rate for block mode operation
        /// </summary>
        public readonly double MaxSamplingRateBlock;

        /// <summary>
        /// Initializes a new instance of the <see cref="VelbebexDeviceCapabilities"/> struct.
        /// </summary>
        /// <param name="memoryLength">   Length of the memory.</param>
        /// <param name="maxSamplingRateBlock">The maximum sampling rate supported in block mode?.</param>
        public VelbebexDeviceCapabilities(long memoryLength, double maxSamplingRateBlock)
        {
            // No range check is made. Zero or negative values are stored as given.
            this.MemoryLength = memoryLength;
            this.MaxSamplingRateBlock = maxSamplingRateBlock;
        }
    }
}
