namespace QuavoRix
{
    /// <summary>
    /// The order of the bytes of a multi-byte value: HighToLow is big-endian (most significant
    /// byte first), LowToHigh little-endian.
    /// </summary>
    public enum ByteOrder
    {
        HighToLow,
        LowToHigh,
        MostSignificantFirst = HighToLow,
    }
}
