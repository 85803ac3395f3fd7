/*
 * Link states 0x8050 to 0x8052; the default value, zero, has no member.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ComLogicalLinkState : int
    {
        Offline = 0x8050,
        Online = 0x8051,
        Started = 0x8052,
    }
}
