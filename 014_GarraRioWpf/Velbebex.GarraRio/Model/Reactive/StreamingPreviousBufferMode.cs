namespace Velbebex.GarraRio.Reactive
{
    /// <summary>
    /// What a streaming capture does with the buffer it follows: starts a buffer of its own, or goes on where
    /// that one ended.
    /// </summary>
    public enum StreamingPreviousBufferMode
    {
        NewBuffer,
        ContinuePreviousBuffer
    }
}
