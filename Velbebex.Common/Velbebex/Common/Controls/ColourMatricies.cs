using System.Drawing.Imaging;

namespace Velbebex.Common.Controls
{
    /// <summary>Image attributes for drawing a control's images enabled (as they are) or disabled (grey and faded).</summary>
    public static class ColourMatricies
    {
        public static readonly ImageAttributes EnabledImageAttributes = new ImageAttributes();

        public static readonly ImageAttributes DisabledImageAttributes = CreateDisabled();

        private static ImageAttributes CreateDisabled()
        {
            // Luminance weights into each colour channel, and half the alpha.
            var matrix = new ColorMatrix(new[]
            {
                new[] { 0.299f, 0.299f, 0.299f, 0f, 0f },
                new[] { 0.587f, 0.587f, 0.587f, 0f, 0f },
                new[] { 0.114f, 0.114f, 0.114f, 0f, 0f },
                new[] { 0f, 0f, 0f, 0.5f, 0f },
                new[] { 0f, 0f, 0f, 0f, 1f },
            });
            var attributes = new ImageAttributes();
            attributes.SetColorMatrix(matrix);
            return attributes;
        }
    }
}
