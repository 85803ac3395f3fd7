/// <summary>
/// Codes run from 1 to 3, so zero matches no member.
/// </summary>
internal enum StructFieldType : uint
{
    SessionTiming = 0x01,
    AccessTiming = 0x02,
    TlsVersionAndCipher = 0x03,
}
