using System;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;

namespace Velbebex.ViewModels.Graph
{
    /// <summary>
    /// A graph or thumbnail drawn for a view: pixels in blue, green, red, alpha order, row by row. The view
    /// copies them into its bitmap and disposes the image.
    /// </summary>
    internal sealed class GraphImage : IImage, IDisposable
    {
        private readonly byte[] _pixels;

        public GraphImage(int width, int height, Color background)
        {
            Width = width;
            Height = height;
            _pixels = new byte[width * height * 4];
            FillRectangle(0, 0, width, height, background);
        }

        public int Width { get; }

        public int Height { get; }

        public byte[] GetPixelData() => _pixels;

        /// <summary>The colour of a pixel (for the tests and the thumbnails' checks).</summary>
        public Color GetPixel(int x, int y)
        {
            var i = (y * Width + x) * 4;
            return Color.FromArgb(_pixels[i + 3], _pixels[i + 2], _pixels[i + 1], _pixels[i]);
        }

        /// <summary>Colours a pixel; one outside the image is left alone.</summary>
        public void SetPixel(int x, int y, Color colour)
        {
            if (x < 0 || y < 0 || x >= Width || y >= Height)
                return;
            var i = (y * Width + x) * 4;
            _pixels[i] = colour.B;
            _pixels[i + 1] = colour.G;
            _pixels[i + 2] = colour.R;
            _pixels[i + 3] = colour.A;
        }

        public void FillRectangle(int x, int y, int width, int height, Color colour)
        {
            for (var row = Math.Max(0, y); row < Math.Min(Height, y + height); row++)
                for (var column = Math.Max(0, x); column < Math.Min(Width, x + width); column++)
                    SetPixel(column, row, colour);
        }

        /// <summary>The outline of a rectangle, one pixel wide.</summary>
        public void DrawRectangle(int x, int y, int width, int height, Color colour)
        {
            DrawLine(x, y, x + width - 1, y, colour);
            DrawLine(x, y + height - 1, x + width - 1, y + height - 1, colour);
            DrawLine(x, y, x, y + height - 1, colour);
            DrawLine(x + width - 1, y, x + width - 1, y + height - 1, colour);
        }

        /// <summary>A vertical line across the image; <paramref name="dash"/> pixels on and off, 0 for solid.</summary>
        public void DrawVerticalLine(int x, Color colour, int dash = 0)
        {
            for (var y = 0; y < Height; y++)
                if (dash == 0 || y / dash % 2 == 0)
                    SetPixel(x, y, colour);
        }

        /// <summary>A horizontal line across the image; <paramref name="dash"/> pixels on and off, 0 for solid.</summary>
        public void DrawHorizontalLine(int y, Color colour, int dash = 0)
        {
            for (var x = 0; x < Width; x++)
                if (dash == 0 || x / dash % 2 == 0)
                    SetPixel(x, y, colour);
        }

        /// <summary>A line through <paramref name="count"/> points, point i at (<paramref name="x"/>(i), <paramref name="y"/>(i)).</summary>
        public void DrawLines(int count, Func<int, double> x, Func<int, double> y, Color colour)
        {
            double previousX = 0, previousY = 0;
            for (var i = 0; i < count; i++)
            {
                double nextX = x(i), nextY = y(i);
                if (i > 0)
                    DrawLine(previousX, previousY, nextX, nextY, colour);
                previousX = nextX;
                previousY = nextY;
            }
        }

        /// <summary>
        /// A straight line between two points (Bresenham's); the part outside the image is clipped. Points far
        /// outside are brought to the edge of a band around the image first, so a deep zoom draws quickly.
        /// </summary>
        public void DrawLine(double x0, double y0, double x1, double y1, Color colour)
        {
            if (double.IsNaN(x0) || double.IsNaN(y0) || double.IsNaN(x1) || double.IsNaN(y1))
                return;
            if ((x0 < 0 && x1 < 0) || (x0 >= Width && x1 >= Width) || (y0 < 0 && y1 < 0) || (y0 >= Height && y1 >= Height))
                return;
            ClipTo(ref x0, ref y0, ref x1, ref y1, -2, Width + 2);
            ClipTo(ref y0, ref x0, ref y1, ref x1, -2, Height + 2);

            int ax = (int)Math.Round(x0), ay = (int)Math.Round(y0), bx = (int)Math.Round(x1), by = (int)Math.Round(y1);
            int dx = Math.Abs(bx - ax), dy = -Math.Abs(by - ay);
            int sx = ax < bx ? 1 : -1, sy = ay < by ? 1 : -1;
            var error = dx + dy;
            while (true)
            {
                SetPixel(ax, ay, colour);
                if (ax == bx && ay == by)
                    return;
                var twice = 2 * error;
                if (twice >= dy)
                {
                    error += dy;
                    ax += sx;
                }

                if (twice <= dx)
                {
                    error += dx;
                    ay += sy;
                }
            }
        }

        public void Dispose()
        {
        }

        /// <summary>Moves the ends of a line along it so that its first coordinate lies within the band.</summary>
        private static void ClipTo(ref double a0, ref double b0, ref double a1, ref double b1, double low, double high)
        {
            if (a0 == a1)
                return;
            Clamp(ref a0, ref b0, a0, b0, a1, b1, low, high);
            Clamp(ref a1, ref b1, a0, b0, a1, b1, low, high);
        }

        private static void Clamp(ref double a, ref double b, double a0, double b0, double a1, double b1, double low, double high)
        {
            var target = a < low ? low : a > high ? high : a;
            if (target == a)
                return;
            b = b0 + (b1 - b0) * (target - a0) / (a1 - a0);
            a = target;
        }
    }
}
