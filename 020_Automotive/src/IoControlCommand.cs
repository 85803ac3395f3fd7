/// <summary>
/// Sixteen-bit IOCTL command identifiers; the high byte groups related commands, for example 0x13xx
/// covers Result, Status, Error and Info.
/// </summary>
internal enum IoControlCommand : ushort
{
    Command1 = 0x1000,
    Command2 = 0x1001,
    Command3 = 0x1002,
    Command4 = 0x1003,
    Command5 = 0x1004,
    Command6 = 0x1005,
    ResourceStatus = 0x1100,
    ComParameter = 0x1200,
    Result = 0x1300,
    Status = 0x1301,
    Error = 0x1302,
    Info = 0x1303,
    Command13 = 0x1400,
    ResourceConflict = 0x1500,
    ModuleId = 0x1600,
    UniqueResponseIdTable = 0x1700,
    Command17 = 0x1800,
    Command18 = 0x1801,
    Command19 = 0x1802,
    Command20 = 0x1803,
}
