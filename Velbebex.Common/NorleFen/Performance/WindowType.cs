namespace NorleFen.Performance
{
    /// <summary>
    /// The window a FIR filter design tapers its taps with.
    /// </summary>
    public enum WindowType
    {
        Bartlett,
        Blackman,
        Hamming,
        Hann,
        Rectangular,
    }
}
