/// <summary>
/// Two 16-bit link modes that differ only in the low byte.
/// </summary>
internal enum LinkMode : ushort
{
    Primary = 0x0801,
    Secondary = 0x0802,
}
