namespace NorleFen.Timebase
{
    /// <summary>
    /// What the timebase is set by: the number of samples, or the sample rate.
    /// </summary>
    public enum SampleMode
    {
        Samples,
        SampleRate,
    }
}
