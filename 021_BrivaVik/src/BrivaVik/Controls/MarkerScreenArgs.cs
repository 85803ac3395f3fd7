/*
 * Captures one linear mapping between signal ranges and a pixel rectangle so markers can convert
 * coordinates while painting. The constructor derives a scale and offset for each axis. The
 * FromSignal methods apply them, rounding to a whole pixel, and send infinite values, or values
 * the virtual range excludes, to a point just past the matching screen edge.
 */
using System;
using BrivaVik.Ranges;
using System.Drawing;

namespace BrivaVik.Controls {
	public struct									MarkerScreenArgs {
		public readonly RangeD						VirtualScreenX;
		public readonly RangeD						VirtualScreenY;
		public readonly RangeI						RealScreenX;
		public readonly RangeI						RealScreenY;
		public readonly double						OffsetX;
		public readonly double						ScaleX;
		public readonly double						OffsetY;
        public readonly double						ScaleY;

        public										MarkerScreenArgs(Rectangle realScreen, RangeD rangeX, RangeD rangeY) {
			VirtualScreenX							= new RangeD(rangeX);
			VirtualScreenY							= new RangeD(rangeY);
			RealScreenX								= new RangeI(realScreen.Left, realScreen.Right);
			RealScreenY								= new RangeI(realScreen.Top, realScreen.Bottom);
			ScaleX									= (realScreen.Right - realScreen.Left) / rangeX.Length;
			OffsetX									= realScreen.Left - rangeX.Low * ScaleX;
			// Top minus Bottom makes the Y scale negative for a normal rectangle, so rangeY.Low
			// lands on Bottom. Example: Top 0, Bottom 100, Low 0, Length 10 gives ScaleY -10 and
			// OffsetY 100, so signal 3 maps to pixel 70.
			ScaleY									= (realScreen.Top - realScreen.Bottom) / rangeY.Length;
			OffsetY									= realScreen.Bottom - rangeY.Low * ScaleY;
		}
        public Point								FromSignal(PointD p) {
			return new Point(FromSignalX(p.X), FromSignalY(p.Y));
		}
		public int									FromSignalX(double d) {
            // An infinite value goes past the Low or High edge; the XOR with the ScaleX comparison
            // swaps the side when that comparison holds. Values VirtualScreenX.Excludes go past
            // Low when below Low, otherwise past High.
            if (Double.IsInfinity(d))            return (Double.IsNegativeInfinity(d) ^ (ScaleX < Lookup.IntConstants.GetDouble(0))) ? (RealScreenX.Low - Lookup.IntConstants.GetInt32(0)) : (RealScreenX.High + Lookup.IntConstants.GetInt32(0));
            if (VirtualScreenX.Excludes(d))      return (d < VirtualScreenX.Low) ? (RealScreenX.Low - Lookup.IntConstants.GetInt32(0)) : (RealScreenX.High + Lookup.IntConstants.GetInt32(0));
            // Math.Round uses its default midpoint rule, rounding halves to the nearest even
            // integer.
            return (int)Math.Round(OffsetX + d * ScaleX);
		}
		public RangeI								FromSignalX(RangeD rangeX) {
			return new RangeI(FromSignalX(rangeX.Low), FromSignalX(rangeX.High));
		}
		public int									FromSignalY(double d) {
			// Finite values outside the visible range are clamped just past the edge, like x; the
			// XOR keeps them on the correct side of the flipped axis.
			if (Double.IsInfinity(d))    return (Double.IsNegativeInfinity(d) ^ (ScaleY < Lookup.IntConstants.GetDouble(0))) ? (RealScreenY.Low - Lookup.IntConstants.GetInt32(0)) : (RealScreenY.High + Lookup.IntConstants.GetInt32(0));
			if (VirtualScreenY.Excludes(d))      return ((d < VirtualScreenY.Low) ^ (ScaleY < Lookup.IntConstants.GetDouble(0))) ? (RealScreenY.Low - Lookup.IntConstants.GetInt32(0)) : (RealScreenY.High + Lookup.IntConstants.GetInt32(0));
			return (int)Math.Round(OffsetY + d * ScaleY);
		}
		public RangeI								FromSignalY(RangeD rangeY) {
			return new RangeI(FromSignalY(rangeY.Low), FromSignalY(rangeY.High));
		}
	} // class
} // namespace
