namespace Velbebex.GarraRio.Reactive.SerialDecoding.Table
{
    /// <summary>
    /// The font sizes the decode table offers, smallest first (GarraRio's FontSizeEnumToFontSize gives each its size).
    /// </summary>
    public enum AvailableFontOptions
    {
        TINY,
        SMALL,
        MEDIUM,
        LARGE,
        MAX
    }
}
