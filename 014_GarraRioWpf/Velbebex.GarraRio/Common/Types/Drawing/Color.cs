using System;

namespace Velbebex.Common.Types.Drawing
{
    /// <summary>
    /// A colour as alpha, red, green and blue bytes, free of any UI framework.
    /// </summary>
    public readonly struct Color : IEquatable<Color>
    {
        public Color(byte a, byte r, byte g, byte b)
        {
            A = a;
            R = r;
            G = g;
            B = b;
        }

        /// <summary>
        /// No colour: every byte 0.
        /// </summary>
        public static Color Empty => default;

        public byte A { get; }

        public byte R { get; }

        public byte G { get; }

        public byte B { get; }

        public static Color FromArgb(int a, int r, int g, int b) => new Color((byte)a, (byte)r, (byte)g, (byte)b);

        /// <summary>
        /// The colour of a 32-bit AARRGGBB value.
        /// </summary>
        public static Color Black => FromArgb(0xFF, 0, 0, 0);

        public static Color FromArgb(int argb) => FromArgb((argb >> 24) & 0xFF, (argb >> 16) & 0xFF, (argb >> 8) & 0xFF, argb & 0xFF);

        /// <summary>
        /// The colour as a 32-bit AARRGGBB value.
        /// </summary>
        public int ToArgb() => (A << 24) | (R << 16) | (G << 8) | B;

        public bool Equals(Color other) => ToArgb() == other.ToArgb();

        public override bool Equals(object obj) => obj is Color other && Equals(other);

        public override int GetHashCode() => ToArgb();

        public static bool operator ==(Color left, Color right) => left.Equals(right);

        public static bool operator !=(Color left, Color right) => !left.Equals(right);
    }
}
