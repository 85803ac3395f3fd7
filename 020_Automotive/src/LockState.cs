/// <summary>
/// Zero means Unlocked, so default(LockState) is Unlocked.
/// </summary>
internal enum LockState : uint
{
    Unlocked = 0x00,
    Locked = 0x01,
    Pending = 0x02,
}
