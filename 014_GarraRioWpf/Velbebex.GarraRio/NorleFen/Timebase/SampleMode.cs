namespace NorleFen.Timebase
{
    /// <summary>
    /// How a capture's samples are set: as many as a target number over the collection time, or at a fixed
    /// rate for as long as the collection time.
    /// </summary>
    public enum SampleMode
    {
        MaximumSamples,
        FixedSampleRate
    }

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
