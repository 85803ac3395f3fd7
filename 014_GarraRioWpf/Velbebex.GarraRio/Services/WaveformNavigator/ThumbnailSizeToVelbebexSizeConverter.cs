using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.WaveformNavigator;

namespace Velbebex.Services.WaveformNavigator
{
    /// <summary>
    /// A thumbnail size as the navigator lays it out, in the view's units; a thumbnail is square.
    /// </summary>
    public static class ThumbnailSizeToVelbebexSizeConverter
    {
        public static Size Convert(ThumbnailSize size)
        {
            var side = size == ThumbnailSize.Small ? 80 : size == ThumbnailSize.Large ? 160 : 120;
            return new Size(side, side);
        }
    }
}
