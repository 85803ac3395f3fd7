using System;
using System.Drawing;

namespace Velbebex.Common.ExtensionMethods
{
    public static class ColorExtensions
    {
        /// <summary>
        /// The colour <paramref name="amount"/> of the way from <paramref name="from"/> to
        /// <paramref name="to"/> in each channel (0 gives <paramref name="from"/>, 1 gives
        /// <paramref name="to"/>; outside that range is clamped).
        /// </summary>
        public static Color Lerp(this Color from, Color to, float amount)
        {
            amount = Math.Max(0f, Math.Min(1f, amount));
            return Color.FromArgb(
                Channel(from.A, to.A, amount),
                Channel(from.R, to.R, amount),
                Channel(from.G, to.G, amount),
                Channel(from.B, to.B, amount));
        }

        private static int Channel(byte from, byte to, float amount)
        {
            return (int)Math.Round(from + (to - from) * amount);
        }
    }
}
