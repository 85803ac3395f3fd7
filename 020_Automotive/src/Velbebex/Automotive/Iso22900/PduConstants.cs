/*
 * Holds uint sentinels: the undefined handle is uint.MaxValue, and the undefined id is one below
 * it.
 */
using Velbebex.Automotive.Iso22900.Types;

namespace Velbebex.Automotive.Iso22900
{
    public static class PduConstants
    {
        public const uint PduIdUndefined = 0xFFFFFFFE;
        public const uint PduHandleUndefined = 0xFFFFFFFF;
    }
}
