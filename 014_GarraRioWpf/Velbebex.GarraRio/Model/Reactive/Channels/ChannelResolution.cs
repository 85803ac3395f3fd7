namespace Velbebex.GarraRio.Reactive.Channels
{
    /// <summary>
    /// A channel's resolution in bits: the device's effective bits, and the bits with the channel's resolution
    /// enhancement.
    /// </summary>
    public sealed partial class ChannelResolution
    {
        public ChannelResolution(double effectiveBits, double enhancedBits)
        {
            EffectiveBits = effectiveBits;
            EnhancedBits = enhancedBits;
        }

        public double EffectiveBits { get; }

        public double EnhancedBits { get; }
    }
}
