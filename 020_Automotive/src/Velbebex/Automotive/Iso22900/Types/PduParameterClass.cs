/*
 * Parameter class codes 1 to 7 as ushort. Zero names no member, so the default value matches no
 * class.
 */
namespace Velbebex.Automotive.Iso22900.Types
{
    public enum PduParameterClass : ushort
    {
        Timing = 0x0001,
        Initiation = 0x0002,
        Communication = 0x0003,
        ErrorHandle = 0x0004,
        BusType = 0x0005,
        UniqueId = 0x0006,
        TesterPresent = 0x0007
    }
}
