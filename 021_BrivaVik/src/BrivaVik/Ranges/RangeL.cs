/*
 * Holds a closed range of longs with the same ordering constructor and the same containment,
 * overlap, clamping, union and intersection logic as the other range structs. Its only arithmetic
 * operators take a double and return a RangeD. Its Low, High and Length setters write the fields
 * as given, without reordering or notification. The explicit IRange members expose the ends as
 * double and build their results by casting double bounds back to long.
 */
using System;

namespace BrivaVik.Ranges
{
	public struct RangeL : IRange
	{
		/// <summary>
		/// Long ends beyond 2^53 in magnitude lose precision when widened to double, here and in
		/// every IRange member.
		/// </summary>
		double IRange.Low { get { return (low); } }
		double IRange.High { get { return (high); } }
		double IRange.Length { get { return (Length); } }

		IRange IRange.Clone() { return new RangeL(this); }
		#region Operators

		public static bool operator ==(RangeL r0, RangeL r1)
		{
			if (object.Equals(r0, r1))
				return true;
			if (r0.low != r1.low)
				return false;
			if (r0.high != r1.high)
				return false;
			return true;
		}

		public static bool operator !=(RangeL r0, RangeL r1)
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
		/// There is no long-typed overload, so r + 1 also resolves here through the implicit
		/// int-to-double conversion and returns a RangeD.
		/// </summary>
		public static RangeD operator +(RangeL r, double d)
		{
			return (new RangeD(r.low + d, r.high + d));
		}
		public static RangeD operator +(double d, RangeL r)
		{
			return (new RangeD(r.low + d, r.high + d));
		}
		public static RangeD operator -(RangeL r, double d)
		{
			return (new RangeD(r.low - d, r.high - d));
		}
		public static RangeD operator *(RangeL r, double d)
		{
			return (new RangeD(r.low * d, r.high * d));
		}
		public static RangeD operator *(double d, RangeL r)
		{
			return (new RangeD(r.low * d, r.high * d));
		}
		public static RangeD operator /(RangeL r, double d)
		{
			return (new RangeD(r.low / d, r.high / d));
		}

		#endregion //Operators
		private long low;
		private long high;
		public long Low
		{
			get
			{
				return (low);
			}
			set
			{
				// Stores the value as given; unlike the two-value constructor, the setters never
				// swap the ends.
				low = value;
			}
		}
		public long High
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
		public long Length
		{
			get
			{
				return (high - low);
			}
			set
			{
				// Keeps low and moves high: with low 10, setting Length to 5 gives high 15.
				high = low + value;
			}
		}
		public RangeL(RangeL r)
		{
			low = r.low;
			high = r.high;
		}
		public RangeL(IRange r)
		{
			// Truncates each double end toward zero and keeps them in the order given, without the
			// swap that the two-value constructor performs.
			low = (long)r.Low;
			high = (long)r.High;
		}
		public RangeL(long low, long high)
		{
			// Ordered ends are kept and others are swapped, so new RangeL(9,4) holds [4,9].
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

		public RangeL Clone()
		{
			return (new RangeL(this));
		}
		public bool Includes(long i)
		{
			// Both ends are inclusive, so i equal to low or high counts as included.
			if (high < i) return false;
			if (i < low) return false;
			return true;
		}
		public bool Excludes(long i)
		{
			return (Includes(i) == false);
		}
		public bool Includes(RangeL r)  //contains
		{
			if (r.high > high) return false;
			if (r.low < low) return false;
			return true;
		}
		public bool Excludes(RangeL r)
		{
			return (Includes(r) == false);
		}
		public long Limit(long i)
		{
			if (i > high) return (high);
			if (i < low) return (low);
			return (i);
		}
		public bool Intersects(RangeL r)  //overlap
		{
			// An end of r inside this range, or this range inside r, counts as overlap; touching
			// ends count as well.
			if (Includes(r.low)) return true;
			if (Includes(r.high)) return true;
			if (r.Includes(this)) return true;
			return false;
		}
		public RangeL Union(RangeL r)  //join
		{
			// Joins only overlapping or touching ranges, from the smaller low to the larger high;
			// disjoint ranges throw.
			if (Intersects(r))
				return (new RangeL(Math.Min(low, r.low), Math.Max(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		public RangeL Intersection(RangeL r)
		{
			if (Intersects(r))
				return (new RangeL(Math.Max(low, r.low), Math.Min(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		public override bool Equals(object obj)
		{
			if (obj is RangeL)
			{
				RangeL r = (RangeL)obj;
				return ((r.low == low) && (r.high == high));
			}
			return false;
		}
		public override int GetHashCode()
		{
			// Both ends feed the product, so equal ranges always give equal codes.
			return ((int)(low * high));
		}
		public override string ToString()
		{
			return "[" + low.ToString() + "," + high.ToString() + "]";
		}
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
			// Exclusion here means complete separation, unlike the public Excludes(RangeL), which
			// negates containment.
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
			if (a.Low > high) throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			if (a.High < low) throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			// The double bounds are cast back to long for the result.
			return new RangeL((long)Math.Max(low, a.Low), (long)Math.Min(high, a.High));
		}

		IRange IRange.Union(IRange a)
		{
			// When the static Range.UseStrictUnion flag is set, disjoint ranges throw; otherwise
			// [1,2] and [5,6] give [1,6].
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeL((long)Math.Min(low, a.Low), (long)Math.Max(high, a.High)));

		}

		IRange IRange.Union(IRange a, bool strict)
		{
			if (strict && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeL((long)Math.Min(low, a.Low), (long)Math.Max(high, a.High)));
		}

		#endregion IRange
	}
}
