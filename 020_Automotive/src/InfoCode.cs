/// <summary>
/// These are the info codes in the 0x807x range that info event items carry.
/// </summary>
internal enum InfoCode : ushort
{
    ModuleListChanged = 0x8070,
    ResourceLockChanged = 0x8071,
    PhysicalComParameterChanged = 0x8072,
}
