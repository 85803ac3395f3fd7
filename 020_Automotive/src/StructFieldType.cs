/// <summary>
/// Values start at 1, so 0 is not a valid member.
/// </summary>
internal enum OptionKind : uint
{
    First = 0x01,
    Second = 0x02,
    Third = 0x03,
}
