/*
 * Module state codes, numerically equal to the Module members of PduStatus.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ModuleState : int
    {
        Ready = 0x8060,
        NotReady = 0x8061,
        NotAvailable = 0x8062,
        ModuleAvailable = 0x8063
    }
}
