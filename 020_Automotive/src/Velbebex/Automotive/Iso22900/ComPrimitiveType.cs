/*
 * Implicit values follow 0x8001: StopCommunication is 0x8002 and RestoreParameter is 0x8006.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ComPrimitiveType : ushort
    {
        StartCommunication = 0x8001,
        StopCommunication,
        UpdateParameter,
        SendReceive,
        Delay,
        RestoreParameter
    }
}
