/*
 * Extension methods that derive a new colour from existing ones by scaling, offsetting or summing
 * the red, green and blue channels, each result kept within the byte range. The KnownColor
 * overloads resolve the system colour first and then reuse the Color versions.
 */
using System;
using System.Drawing;

namespace QuavoRix.Windows.Forms
{
    public static class ColorTools
    {
        public const int MaximumColorIntensity = 255;

        public const int MinimumColorIntensity = 0;

        /// <summary>
        /// Alpha passes through unchanged. Each channel is multiplied, passed to Clamp with bounds
        /// 0 and 255, then floored, so R 100 with a multiplier of 1.5 gives 150, and with 0.333
        /// gives 33.3, floored to 33.
        /// </summary>
        public static Color MultiplyBrightness(this Color color, double brightnessMultiplier)
        {
            var rValue = (int)Math.Floor((color.R * brightnessMultiplier).Clamp(0, MaximumColorIntensity));
            var gValue = (int)Math.Floor((color.G * brightnessMultiplier).Clamp(0, MaximumColorIntensity));
            var bValue = (int)Math.Floor((color.B * brightnessMultiplier).Clamp(0, MaximumColorIntensity));

            return Color.FromArgb(color.A, rValue, gValue, bValue);
        }

        public static Color MultiplyBrightness(this KnownColor knownColor, double brightnessMultiplier)
            => Color.FromKnownColor(knownColor).MultiplyBrightness(brightnessMultiplier);

        /// <summary>
        /// Adds the same signed offset to each channel and keeps alpha. Both bounds matter here: R
        /// 250 plus 10 reaches 260, and R 5 minus 10 reaches -5.
        /// </summary>
        public static Color AdjustBrightness(this Color color, int valueToAddToColorComponentValues)
        {
            var rValue = (color.R + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);
            var gValue = (color.G + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);
            var bValue = (color.B + valueToAddToColorComponentValues).Clamp(MinimumColorIntensity, MaximumColorIntensity);

            return Color.FromArgb(color.A, rValue, gValue, bValue);
        }

        public static Color AdjustBrightness(this KnownColor knownColor, int valueToAddToColorComponentValues)
            => Color.FromKnownColor(knownColor).AdjustBrightness(valueToAddToColorComponentValues);

        /// <summary>
        /// Two byte channels sum to between 0 and 510, so only the upper bound is applied. The
        /// result is fully opaque whatever the alpha of either input.
        /// </summary>
        public static Color Add(this Color color1, Color color2)
        {
            var rValue = (color1.R + color2.R).ClampToMaximumValue(MaximumColorIntensity);
            var gValue = (color1.G + color2.G).ClampToMaximumValue(MaximumColorIntensity);
            var bValue = (color1.B + color2.B).ClampToMaximumValue(MaximumColorIntensity);

            return Color.FromArgb(MaximumColorIntensity, rValue, gValue, bValue);
        }
    }
}
