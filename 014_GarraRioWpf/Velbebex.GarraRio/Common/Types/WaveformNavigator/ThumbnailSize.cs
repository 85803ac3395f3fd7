namespace Velbebex.Common.Types.WaveformNavigator
{
    /// <summary>The size of the waveform navigator's thumbnails.</summary>
    public enum ThumbnailSize
    {
        Small,
        Medium,
        Large,
    }
}
