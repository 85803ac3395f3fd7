/*
 * Converts rectangles to axis ranges, converts ranges between float and double, and builds
 * functions that map a value linearly from one range onto another. The reverse mappings flip
 * direction, sending range.Low to other.High, which suits drawing where screen y grows downward.
 */
using System;
using System.Drawing;
using BrivaVik.Ranges;

namespace MelnoZa.Common {
	public static class RangeExtensions {
		public static RangeF XAxisRange(this RectangleF rect) {
			return new RangeF(rect.Left, rect.Right);
		}

		public static RangeF YAxisRange(this RectangleF rect) {
			return new RangeF(rect.Top, rect.Bottom);
		}

		/// <summary>
		/// Casting to float can lose precision for large or finely spaced bounds.
		/// </summary>
		public static RangeF ToRangeF(this RangeD range) {
			return new RangeF((float)range.Low, (float)range.High);
		}

		public static RangeD ToRangeD(this RangeF range) {
			return new RangeD(range.Low, range.High);
		}

		public static Func<double, double> MappingToRange(this RangeD range, RangeD other) {
			// Example: range Low 0 and Length 10, other Low 100 and Length 100, so a=5 gives 100 +
			// 5*100/10 = 150. A zero source Length divides by zero.
			return a => other.Low + (a - range.Low) * other.Length / range.Length;
		}

		public static Func<float, float> MappingToRange(this RangeF range, RangeF other) {
			return a => other.Low + (a - range.Low) * other.Length / range.Length;
		}

		public static Func<double, double> MappingToReverseRange(this RangeD range, RangeD other) {
			// Example: same ranges with other High 200, so a=2 gives 200 - 2*100/10 = 180.
			return a => other.High - (a - range.Low) * other.Length / range.Length;
		}

		public static Func<float, float> MappingToReverseRange(this RangeF range, RangeF other) {
			return a => other.High - (a - range.Low) * other.Length / range.Length;
		}
	}
}
