namespace Velbebex.GarraRio.Reactive.Enums
{
    /// <summary>
    /// How the scope shows its captures: each buffer as a trace, the buffers laid over each other as they
    /// fade (persistence), or the spectrum of the buffer.
    /// </summary>
    public enum CaptureMode
    {
        Scope,
        Persistence,
        Spectrum,
    }
}
