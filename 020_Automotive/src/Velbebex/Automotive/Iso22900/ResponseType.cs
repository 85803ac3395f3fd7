/*
 * Response outcome as a uint; the default value, zero, means Positive.
 */
namespace Velbebex.Automotive.Iso22900
{
    public enum ResponseType : uint
    {
        Positive = 0,
        Negative = 1
    }
}
