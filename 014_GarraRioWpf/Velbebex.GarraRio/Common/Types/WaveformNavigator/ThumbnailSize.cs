namespace Velbebex.Common.Types.WaveformNavigator
{
    /// <summary>
    /// The size the waveform navigator draws its (square) thumbnails at.
    /// </summary>
    public enum ThumbnailSize
    {
        Small,
        Medium,
        Large,
    }
}

namespace Velbebex.Services.WaveformNavigator
{
    using Velbebex.Common.Types.Drawing;
    using Velbebex.Common.Types.WaveformNavigator;

    /// <summary>
    /// The thumbnails' sizes in device-independent pixels.
    /// </summary>
    public static class ThumbnailSizeToVelbebexSizeConverter
    {
        public static Size Convert(ThumbnailSize size)
        {
            int side = size == ThumbnailSize.Small ? 64 : size == ThumbnailSize.Medium ? 96 : 128;
            return new Size(side, side);
        }
    }
}
