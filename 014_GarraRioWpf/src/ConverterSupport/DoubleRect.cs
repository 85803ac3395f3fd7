/*
 * Immutable double-precision rectangle that can be scaled or narrowed to a float rectangle; each
 * operation returns a new value and leaves this one unchanged.
 */
namespace ConverterSupport
{
    /// <summary>Rectangle with double-precision position and size.</summary>
    internal readonly struct DoubleRect
    {
        private readonly double x;
        private readonly double y;
        private readonly double width;
        private readonly double height;

        public DoubleRect(double x, double y, double width, double height)
        {
            this.x = x;
            this.y = y;
            this.width = width;
            this.height = height;
        }

        public double X => x;

        public double Y => y;

        public double Width => width;

        public double Height => height;

        public System.Windows.Size Size => new System.Windows.Size(Width, Height);

        public override string ToString()
        {
            // X, Y, Width and Height are passed as format arguments 0 to 3 of the string from
            // StringVault.
            return string.Format(StringVault.GetString(51391), X, Y, Width, Height);
        }

        public DoubleRect Scale(double factor)
        {
            // Position is scaled as well as size, so the rectangle scales about the origin: (10,
            // 20, 30, 40) scaled by 0.5 gives (5, 10, 15, 20).
            return new DoubleRect(X * factor, Y * factor, Width * factor, Height * factor);
        }

        public Velbebex.Common.Types.Drawing.RectangleF ToRectangleF()
        {
            // Each double is cast to float, so precision beyond about seven significant digits is
            // lost.
            return new Velbebex.Common.Types.Drawing.RectangleF((float)X, (float)Y, (float)Width, (float)Height);
        }
    }
}
