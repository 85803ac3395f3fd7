/*
 * Resource status bit mask. No member is zero, so an empty status prints as "0".
 */
using System;


namespace Velbebex.Automotive.Iso22900
{
    [Flags]
    public enum ResourceStatusFlags : uint
    {
        ResourceInUse = 0x00000001,
        ResourceNotAvailable = 0x00000002,
        TransmitQueueLocked = 0x00000004,
        PhysicalComParamLocked = 0x00000008
    }
}
