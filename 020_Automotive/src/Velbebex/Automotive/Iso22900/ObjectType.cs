/*
 * Object type codes stored as ushort, numbered consecutively from 0x8021 to 0x8026.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ObjectType : ushort
    {
        Protocol = 0x8021,
        BusType = 0x8022,
        IoCtrl = 0x8023,
        ComParam = 0x8024,
        PinType = 0x8025,
        Resource = 0x8026
    }
}
