/*
 * Represents a closed range of floats whose two-value constructor always puts the smaller end
 * first, with checks for containment, overlap, clamping, union and intersection. Arithmetic
 * operators shift or scale both ends and rebuild the range through that constructor, so scaling by
 * a negative number keeps the ends in order. Mixing in a double yields a RangeD. The explicit
 * IRange members work on double bounds, so this type can be handled alongside the other range
 * structs. Their union follows either the static Range.UseStrictUnion flag or a strict argument.
 */
using System;

namespace BrivaVik.Ranges
{
	public struct RangeF : IRange
	{
		double IRange.Low { get { return low; } }
		double IRange.High { get { return high; } }
		double IRange.Length { get { return (Length); } }

		IRange IRange.Clone() { return new RangeF(this); }
		#region Operators

		/// <summary>
		/// object.Equals boxes both values and calls the Equals override, which already compares
		/// both ends; the field checks that follow repeat that test.
		/// </summary>
		public static bool operator ==(RangeF r0, RangeF r1)
		{
			if (object.Equals(r0, r1))
				return true;
			if (r0.low != r1.low)
				return false;
			if (r0.high != r1.high)
				return false;
			return true;
		}
		public static bool operator !=(RangeF r0, RangeF r1)
		{
			if (object.Equals(r0, r1))
				return false;
			if (r0.low != r1.low)
				return true;
			if (r0.high != r1.high)
				return true;
			return false;
		}

		/// <summary>
		/// Shifting keeps the length, and like every operator here the result goes through the
		/// reordering constructor.
		/// </summary>
		public static RangeF operator +(RangeF r, float v)
		{
			return (new RangeF(r.low + v, r.high + v));
		}
		public static RangeF operator +(float v, RangeF r)
		{
			return (new RangeF(r.low + v, r.high + v));
		}
		public static RangeF operator -(RangeF r, float v)
		{
			return (new RangeF(r.low - v, r.high - v));
		}
		/// <summary>
		/// A negative factor would reverse the ends, and the constructor swaps them back: [1,3] *
		/// -2 gives (-2,-6), which is stored as [-6,-2].
		/// </summary>
		public static RangeF operator *(RangeF r, float v)
		{
			return (new RangeF(r.low * v, r.high * v));
		}
		public static RangeF operator *(float v, RangeF r)
		{
			return (new RangeF(r.low * v, r.high * v));
		}
		public static RangeF operator /(RangeF r, float v)
		{
			return (new RangeF(r.low / v, r.high / v));
		}

		/// <summary>
		/// Adding a double promotes both float ends to double, so the result is a RangeD rather
		/// than a RangeF.
		/// </summary>
		public static RangeD operator +(RangeF r, double v)
		{
			return (new RangeD(r.low + v, r.high + v));
		}
		public static RangeD operator +(double v, RangeF r)
		{
			return (new RangeD(r.low + v, r.high + v));
		}
		public static RangeD operator -(RangeF r, double v)
		{
			return (new RangeD(r.low - v, r.high - v));
		}
		public static RangeD operator *(RangeF r, double v)
		{
			return (new RangeD(r.low * v, r.high * v));
		}
		public static RangeD operator *(double v, RangeF r)
		{
			return (new RangeD(r.low * v, r.high * v));
		}
		public static RangeD operator /(RangeF r, double v)
		{
			return (new RangeD(r.low / v, r.high / v));
		}

		public static explicit operator RangeS(RangeF r)
		{
			return (new RangeS((short)r.low, (short)r.high));
		}
		/// <summary>
		/// Each float end is truncated toward zero, e.g. [1.7,3.2] becomes [1,3].
		/// </summary>
		public static explicit operator RangeI(RangeF r)
		{
			return (new RangeI((int)r.low, (int)r.high));
		}
		public static explicit operator RangeD(RangeF r)
		{
			return (new RangeD(r.low, r.high));
		}

		#endregion //Operators
		private float low;
		private float high;
		public static RangeF Undefined
		{
			get
			{
				return (new RangeF(float.NaN, float.NaN));
			}
		}
		public float Low
		{
			get
			{
				return (low);
			}
			// Stores the value as given; unlike the constructor, neither setter reorders the ends.
			set
			{
				low = value;
			}
		}
		public float High
		{
			get
			{
				return (high);
			}
			set
			{
				high = value;
			}
		}
		public float Length
		{
			get
			{
				return (high - low);
			}
			// Keeps low and moves high: with low 2, setting Length to 3 puts high at 5.
			set
			{
				high = (float)(low + value);
			}
		}
		// < summary >
		// Initialize the object with default or user-specified values;
		// < /summary >

		public RangeF(RangeF r)
		{
			low = r.low;
			high = r.high;
		}

		public RangeF(float low, float high)
		{
			// Ordered ends are kept and others are swapped, so new RangeF(5,2) holds [2,5]; equal
			// ends take the swap branch with no effect.
			if (low < high)
			{
				this.low = low;
				this.high = high;
			}
			else
			{
				this.low = high;
				this.high = low;
			}
		}

		public RangeF Clone()
		{
			return (new RangeF(this));
		}

		// < summary >
		// true if this object contains a specified value;
		// < /summary >
		public bool Includes(float f)
		{
			// Both ends are inclusive, so a value equal to low or high counts as included.
			if (f > high) return false;
			if (f < low) return false;
			return true;
		}
		public bool Excludes(float f)
		{
			return (Includes(f) == false);
		}
		public bool Includes(RangeF r)   //contains
		{
			if (r.high > high) return false;
			if (r.low < low) return false;
			return true;
		}
		/// <summary>
		/// Because this negates containment, a range that only partly overlaps this one also counts
		/// as excluded.
		/// </summary>
		public bool Excludes(RangeF r)
		{
			return (Includes(r) == false);
		}
		// < summary >
		// true if this object is identical to the object specified;
		// < /summary >
		public override bool Equals(object obj)
		{
			if (obj is RangeF)
			{
				RangeF r = (RangeF)obj;
				return ((r.low == low) && (r.high == high));
			}
			return false;
		}
		// < summary >
		// Returns the value limited within the range;
		// < /summary >
		public float Limit(float f)
		{
			// Clamps to the nearest end: with [2,5], the value 7 gives 5 and the value 1 gives 2.
			if (f > high) return (high);
			if (f < low) return (low);
			return (f);
		}
		public bool Intersects(RangeF r)  //overlap
		{
			// The first two checks catch an end of r lying inside this range; the third covers
			// this range lying wholly inside r, where neither end of r falls within it.
			if (Includes(r.low)) return true;
			if (Includes(r.high)) return true;
			if (r.Includes(this)) return true;
			return false;
		}
		public RangeF Union(RangeF r)  //join
		{
			// Only overlapping or touching ranges are joined, from the smaller low to the larger
			// high: [1,4] with [3,6] gives [1,6].
			if (Intersects(r))
				return (new RangeF(Math.Min(low, r.low), Math.Max(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		public RangeF Intersection(RangeF r)
		{
			// The overlap runs from the larger low to the smaller high: [1,4] and [3,6] give
			// [3,4], and touching ranges give a zero-length result.
			if (Intersects(r))
				return (new RangeF(Math.Max(low, r.low), Math.Min(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		public override int GetHashCode()
		{
			return ((int)(low * high));
		}
		public override string ToString()
		{
			// Produces "[low,high]" using the current culture's number formatting.
			return "[" + low.ToString() + "," + high.ToString() + "]";
		}
		// < summary >
		// Formats the value of the current instance using  the specified format;
		// < /summary >
		public string ToString(string format)
		{
			return "[" + low.ToString(format) + "," + high.ToString(format) + "]";
		}
		#region IRange
		bool IRange.Includes(double a) { if (a < low) return false; if (a > high) return false; return true; }
		bool IRange.Includes(IRange a)
		{
			if (a.Low < low) return false;
			if (a.Low > high) return false;
			if (a.High < low) return false;
			if (a.High > high) return false;
			return true;
		}
		bool IRange.Excludes(double a) { if (a < low) return true; if (a > high) return true; return false; }
		bool IRange.Excludes(IRange a)
		{
			// Here exclusion means complete separation, so a partly overlapping range is neither
			// included nor excluded, unlike with the public Excludes(RangeF).
			if (a.Low > high) return true;
			if (a.High < low) return true;
			return false;
		}
		double IRange.Limit(double a) { if (a > high) return high; if (a < low) return low; return a; }
		bool IRange.Intersects(IRange a)
		{
			if (a.Low > high) return false;
			if (a.High < low) return false;
			return true;
		}

		IRange IRange.Intersection(IRange a)
		{
			// Disjoint inputs throw; otherwise the double bounds are narrowed back to float for
			// the result.
			if (a.Low > high) throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			if (a.High < low) throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return new RangeF((float)Math.Max(low, a.Low), (float)Math.Min(high, a.High));
		}

		IRange IRange.Union(IRange a)
		{
			// When the static Range.UseStrictUnion flag is set, disjoint ranges throw; when it is
			// not set, the union also covers the gap, so [1,2] and [5,6] give [1,6].
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High)));

		}

		IRange IRange.Union(IRange a, bool strict)
		{
			// Works like the union above, but takes the strictness as an argument instead of
			// reading it from Range.
			if (strict && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High)));
		}


		#endregion IRange
	}
}
