namespace Velbebex.Automotive.DSP.Spectrum
{
    /// <summary>
    /// Hann is 0, so an unset window reads as Hann.
    /// </summary>
    public enum WindowType
    {
        Hann = 0,
        Rectangle = 1,
        FlatTop = 2,

        // The name 016's settings use for the rectangular (all ones) window.
        NoWindow = Rectangle,
    }
}
