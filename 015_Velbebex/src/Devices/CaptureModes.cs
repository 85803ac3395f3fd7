namespace Velbebex.Devices
{
    /// <summary>
    /// Numeric values may be stored or exchanged, so keep them stable.
    /// </summary>
    public enum CaptureModes
    {
        Single = 0,
        Block = 1,
        Streaming = 2,

        // Names the callers use: rapid captures are blocks, continuous and finite streams stream.
        Rapid = Block,
        ContinuousCapture = Streaming,
        StreamingFiniteSamples = Streaming
    }
}
