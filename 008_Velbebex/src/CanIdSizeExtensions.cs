/*
 * Maps each CanIdSize value to the label text that the CopyPropertyValuesTo methods write into
 * serializable configuration objects.
 */
using Velbebex.Automotive.AdvancedConfiguration.Iso15765;

internal static class CanIdSizeExtensions
{
    public static readonly string ElevenBitLabel = "11 bit";
    public static readonly string TwentyNineBitLabel = "29 bit";
    public static readonly string BothLabel = "11/29 bit";
    public static readonly string BothTwentyNineBitPriorityLabel = "29/11 bit";

    public static string ToDisplayString(this CanIdSize idSize)
    {
        switch (idSize)
        {
            case CanIdSize.ElevenBit:
                return ElevenBitLabel;
            case CanIdSize.TwentyNineBit:
                return TwentyNineBitLabel;
            case CanIdSize.Both:
                return BothLabel;
            case CanIdSize.BothTwentyNineBitHasPriority:
                return BothTwentyNineBitPriorityLabel;
            default:
                // Any value other than the four named members yields an empty string instead of
                // throwing.
                return string.Empty;
        }
    }
}
