/// <summary>
/// These are ParamDataType codes in the 0x807x range. They are not byte sizes.
/// </summary>
internal enum ParamDataType : ushort
{
    Word = 0x8070,
    Long = 0x8071,
    Bytes = 0x8072,
}
