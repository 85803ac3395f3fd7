/*
 * Parameter data type codes as uint, 0x0101 to 0x0109. Each UNUM code is odd, and its SNUM
 * counterpart is the next code.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ParameterDataType : uint
    {
        PDU_PT_UNUM8 = 0x0101,
        PDU_PT_SNUM8 = 0x0102,
        PDU_PT_UNUM16 = 0x0103,
        PDU_PT_SNUM16 = 0x0104,
        PDU_PT_UNUM32 = 0x0105,
        PDU_PT_SNUM32 = 0x0106,
        PDU_PT_BYTEFIELD = 0x0107,
        PDU_PT_STRUCTFIELD = 0x0108,
        PDU_PT_LONGFIELD = 0x0109
    }
}
