/*
 * Pin type short names, implicitly numbered 0 (HI) to 10 (IGNITION_CLAMP) in declared order.
 */
namespace Velbebex.Automotive.Iso22900.Files
{
    public enum StandardProtocolPinTypeShortName
    {
        HI,
        LOW,
        K,
        L,
        TX,
        RX,
        PLUS,
        MINUS,
        SINGLE,
        PROGV,
        IGNITION_CLAMP
    }
}
