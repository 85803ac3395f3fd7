/*
 * Status codes in three ushort ranges: 0x8010–0x8014 for com primitives, 0x8050–0x8052 for logical
 * links and 0x8060–0x8063 for modules.
 */
namespace Velbebex.Automotive.Iso22900.Types
{
    public enum PduStatus : ushort
    {
        ComPrimitiveIdle = 0x8010,
        ComPrimitiveExecuting = 0x8011,
        ComPrimitiveFinished = 0x8012,
        ComPrimitiveCanceled = 0x8013,
        ComPrimitiveWaiting = 0x8014,
        ComLogicalLinkOffline = 0x8050,
        ComLogicalLinkOnline = 0x8051,
        ComLogicalLinkStarted = 0x8052,
        /// <summary>
        /// These are the same numbers as ModuleState; convert between the two with an explicit
        /// cast.
        /// </summary>
        ModuleReady = 0x8060,
        ModuleNotReady = 0x8061,
        ModuleNotAvailable = 0x8062,
        ModuleAvailable = 0x8063
    }
}
