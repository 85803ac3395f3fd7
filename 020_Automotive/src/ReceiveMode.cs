/// <summary>
/// Not a flags enum, so compare these receive modes by equality.
/// </summary>
internal enum ReceiveMode : uint
{
    Single = 0x01,
    Multiple = 0x02,
    Streamed = 0x11,
    Buffered = 0x12,
}
