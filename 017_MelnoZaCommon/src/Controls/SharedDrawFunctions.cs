using BrivaVik.Ranges;
using System;
using System.Drawing;

namespace MelnoZa.Common.Controls
{
    /// <summary>
    /// Class containing static draw functions shared by many user controls.
    /// </summary>
    public class SharedDrawFunctions
    {
        /// <summary>
        /// Transforms a rectangle so it is allways in first quadrant
        /// </summary>
        public static Rectangle TransformZoomRectangle(Rectangle rect)
        {
            // A drag up or left gives a negative size; the corner is moved so width and height
            // become positive, e.g. (10,10,-4,-6) becomes (6,4,4,6).
            int retX = (rect.Width < 0) ? rect.X + rect.Width : rect.X;
            int retY = (rect.Height < 0) ? rect.Y + rect.Height : rect.Y;
            int retWidth = Math.Abs(rect.Width);
            int retHeight = Math.Abs(rect.Height);
            return new Rectangle(retX, retY, retWidth, retHeight);
        }

        /// <summary>
        /// Get a range for x on a actual value range.
        /// </summary>
        public static RangeF RangeOfRegionX(RangeF range, Rectangle selectedRegion, Rectangle dataRegion)
        {
            // Maps a pixel span to data units linearly, e.g. range 0..100 over 200 px, selection
            // at offset 50 width 40 gives 25..45.
            var retpixelOffset = selectedRegion.X - dataRegion.X;
            var retconversionRate = range.Length / dataRegion.Width;
            var retrangeMin = (range.Low + (retpixelOffset * retconversionRate));
            var retrangeMax = (range.Low + (retpixelOffset + selectedRegion.Width) * retconversionRate);
            return new RangeF((float)retrangeMin, (float)retrangeMax);
        }

        /// <summary>
        /// Gets the range for y on a actual value range.
        /// </summary>
        public static RangeF RangeOFRegionY(RangeF range, Rectangle selectedRegion, Rectangle dataRegion)
        {
            // Y grows downward in pixels, so the result is measured from Low at the top of the
            // data region, not the bottom.
            var retpixelOffset = selectedRegion.Y - dataRegion.Y;
            var retconversionRate = range.Length / dataRegion.Height;
            var retrangeMin = (range.Low + (retpixelOffset * retconversionRate));
            var retrangeMax = (range.Low + (retpixelOffset + selectedRegion.Height) * retconversionRate);
            return new RangeF((float)retrangeMin, (float)retrangeMax);
        }
    }
}
