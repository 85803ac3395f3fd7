/*
 * Holds an inclusive interval of 16-bit integers as a Low/High pair, with containment, overlap,
 * union, intersection, arithmetic, parsing and binary loading. Values are built through a few
 * constructors. The short and int constructors put the smaller value in Low, and the int one also
 * rejects anything outside the short range. The BinaryReader constructor rejects a reversed pair
 * instead of swapping it. The typed Includes, Intersects, Union and Intersection methods build on
 * one another, while the explicit IRange members repeat the logic over doubles so that ranges of
 * different element types can be mixed. Text round-trips through ToString and Parse in the
 * "[low,high]" form.
 */
using System;
using System.IO;
using System.ComponentModel;

using BrivaVik.Ranges;

namespace BrivaVik.Ranges
{
	/// <summary>
	/// RangeS is a struct that represents a range of short values from Low to High.
	/// The constructors decide from the given values which is the Low and High value.
	/// </summary>
	[TypeConverter(typeof(Converters.RangeShortConverter))]
	public struct RangeS : IComparable, IComparable<RangeS>, IRange<short>, IRange
	{
		// VARIABLES
		short	low;
		/// <summary>
		/// The short and int constructors keep low &lt;= high by swapping. The copy and IRange
		/// constructors take the pair as given, and a default struct holds [0,0].
		/// </summary>
		short	high;

		// GENERAL
		public static bool operator ==(RangeS r0, RangeS r1)
		{
			// object.Equals boxes both structs and dispatches to the Equals override below, which
			// compares both limits.
			if (object.Equals(r0, r1)) return true;
			if (r0.low  != r1.low)	   return false;
			if (r0.high != r1.high)	   return false;

			return true;
		}

		public static bool operator !=(RangeS r0, RangeS r1)
		{
			if (object.Equals(r0, r1)) return false;
			if (r0.low  != r1.low)	   return true;
			if (r0.high != r1.high)	   return true;

			return false;
		}

		// INT
		public static RangeS operator +(RangeS r, byte i)
		{
			// The byte is added in int arithmetic, so the int constructor range-checks the sums.
			// For example, [32760,32767] + 10 computes 32770 and throws
			// ArgumentOutOfRangeException instead of wrapping.
			return new RangeS(r.low+i, r.high+i);
		}

		public static RangeS operator +(byte i, RangeS r)
		{
			return new RangeS(r.low+i, r.high+i);
		}

		public static RangeS operator -(RangeS r, byte i)
		{
			return new RangeS(r.low-i, r.high-i);
		}

		public static RangeS operator *(RangeS r, byte i)
		{
			return new RangeS(r.low*i, r.high*i);
		}

		public static RangeS operator *(byte i, RangeS r)
		{
			return new RangeS(r.low*i, r.high*i);
		}

		public static RangeS operator /(RangeS r, byte i)
		{
			// Integer division truncates toward zero, so [-7,7] / 2 gives [-3,3]. A divisor of 0
			// throws DivideByZeroException.
			return new RangeS(r.low/i, r.high/i);
		}

		// DOUBLE
		public static RangeD operator +(RangeS r, double d)
		{
			// Each limit is widened to double before the arithmetic, so no short range check
			// applies. For example, [1,4] + 0.5 passes 1.5 and 4.5 to RangeD.
			return new RangeD(r.low + d, r.high + d);
		}

		public static RangeD operator +(double d, RangeS r)
		{
			return new RangeD(r.low + d, r.high + d);
		}

		public static RangeD operator -(RangeS r, double d)
		{
			return new RangeD(r.low - d, r.high - d);
		}

		public static RangeD operator *(RangeS r, double d)
		{
			return new RangeD(r.low * d, r.high * d);
		}

		public static RangeD operator *(double d, RangeS r)
		{
			return new RangeD(r.low * d, r.high * d);
		}

		public static RangeD operator /(RangeS r, double d)
		{
			return new RangeD(r.low / d, r.high / d);
		}

		public static explicit operator RangeI(RangeS r)
		{
			return new RangeI(r.low, r.high);
		}

		public static explicit operator RangeF(RangeS r)
		{
			return new RangeF(r.low, r.high);
		}

		public static explicit operator RangeD(RangeS r)
		{
			return new RangeD(r.low, r.high);
		}

		// PARSE
		public static RangeS Parse(string str)
		{
			// A null string fails here with NullReferenceException, and an empty or all-whitespace
			// string fails at str[0] with IndexOutOfRangeException, before the format message
			// below is reached.
			str = str.Trim();
			if (str[0] == '[')
			{
				if (str[str.Length-1] == ']')
				{
					// Example: "[9,-2]" strips to "9,-2", splits into two parts and becomes [-2,9]
					// through the short constructor. "[]" or "[1,2,3]" give one or three parts and
					// fall through to the exception. A number outside the short range makes
					// short.Parse throw OverflowException.
					string[] a = Strip(str).Split(new char[] {','});
					if (a.Length == 2)
					{
						return new RangeS(short.Parse(a[0]), short.Parse(a[1]));
					}
				}
			}

			throw new Exception(
				"The parameter \"str\" to the method <" + typeof(RangeS).Name +
				".Parse> cannot be parsed. "              +
				"The value of str is: \"" + str  + "\", " +
				"when it should be: \"[<Number>,<Number>]\".");
		}

		public static RangeS Load(BinaryReader br)
		{
			return new RangeS(br);
		}

		static string Strip(string a)
		{
			if (a.Length > 0)
			{
				if (a[0] == '[')
				{
					if (a[a.Length - 1] == ']')
					{
						return a.Substring(1, a.Length - 2);
					}
				}
		   }

		   return a;
		}

		// ROUND
		public static RangeS Round(IRange range)
		{
			// Math.Round rounds halves to the nearest even integer, so a range over 2.5 and 3.5
			// becomes [2,4]. The short constructor then orders the two limits.
			return new RangeS((short)Math.Round(range.Low),
							  (short)Math.Round(range.High));
		}

		// PROPERTIES
		[DescriptionAttribute("Low limit of the range")]
		[Browsable(true)]
		public short Low
		{
			get {return low;}
		}
		[DescriptionAttribute("High limit of the range")]
		[Browsable(true)]
		public short High
		{
			get {return high;}
		}
		[DescriptionAttribute("Length of the range")]
		[Browsable(true)]
		public int Length
		{
			// The result is an int because the span can exceed short: [-32768,32767] has length
			// 65535. A one-value range such as [4,4] has length 0.
			get {return high - low;}
		}

		// CONSTRUCTORS
		public RangeS(RangeS r)
		{
			low  = r.low;
			high = r.high;
		}

		public RangeS(IRange r)
		{
			// The casts truncate toward zero and the pair is not reordered, so the result is
			// ordered only if r.Low <= r.High. For example, [1.9,5.9] becomes [1,5].
			if (r == null) throw new ArgumentNullException("The IRange <r> cannot be null.");
			low  = (short)r.Low;
			high = (short)r.High;
		}

		public RangeS(short low, short high)
		{
			if (high > low) {this.low = low; this.high = high;}
			else			{this.low = high; this.high = low;}
		}

		public RangeS(int low, int high)
		{
			if (low < short.MinValue || short.MaxValue < low)
				throw new ArgumentOutOfRangeException (
					"The given value exceeds the boundaries " +
					"supported by the range type <RangeN>. " +
					"The given value for the Low limit was <" +
					low + ">.");

			if (high < short.MinValue || short.MaxValue < high) 
				throw new ArgumentOutOfRangeException (
					"The given value exceeds the boundaries " +
					"supported by the range type <RangeN>. " +
					"The given value for the High limit was <" +
					high + ">.");

			if (high > low) {this.low = (short)low; this.high = (short)high;}
			else			{this.low = (short)high; this.high = (short)low;}
		}

		RangeS(BinaryReader a)
		{
			// Reads Low then High as little-endian Int16 values, four bytes in all. A stream that
			// ends early throws EndOfStreamException, and a reversed pair is rejected below rather
			// than swapped.
			short low  = a.ReadInt16();
			short high = a.ReadInt16();

			if (low > high)
			{
				throw new Exception("Invalid stream data: the Low limit of the " + typeof(RangeS).Name + " is greater than its High limit.");
			}

			this.low  = low;
			this.high = high;
		}

		// CLONE
		public RangeS Clone()
		{
			return new RangeS(this);
		}

		// INCLUDES
		public bool Includes(short i)
		{
			if (high < i) return false;
			if (i    < low)  return false;
			return true;
		}

		// EXCLUDES
		public bool Excludes(short i)
		{
			return !Includes(i);
		}

		// INCLUDES
		public bool Includes(RangeS r)
		{
			if (r.high > high) return false;
			if (r.low  < low)  return false;
			return true;
		}

		// INCLUDES
		public bool Includes(IRange<short> r)
		{
			if (r.High > high) return false;
			if (r.Low  < low)  return false;
			return true;
		}

		// EXCLUDES
		public bool Excludes(RangeS r)
		{
			return !Includes(r);
		}
		// EXCLUDES
		public bool Excludes(IRange<short> r)
		{
			return !Includes(r);
		}

		// LIMIT
		public short Limit(short i)
		{
			if (i > high) return high;
			if (i < low)  return low;
			return i;
		}

		// INTERSECTS
		public bool Intersects(RangeS r)
		{
			// If neither endpoint of r lies inside this range, the two can still overlap when r
			// covers this one entirely. For example, [2,5] against [0,10] reaches r.Includes(this)
			// and returns true, while against [6,8] it returns false.
			if (!Includes(r.low))
				if (!Includes(r.high))
					return r.Includes(this);

			return true;
		}

		public bool Intersects(IRange<short> r)
		{
			if (!Includes(r.Low))
				if (!Includes(r.High))
					return r.Includes(this);

			return true;
		}

		// UNION
		public RangeS Union(RangeS r)
		{
			return Union(r, true);
		}

		public IRange<short> Union(IRange<short> r)
		{
			return Union(r, true);
		}

		public RangeS Union(RangeS r, bool strict)
		{
			// With strict false, the union spans any gap: [0,2] and [5,9] give [0,9]. With strict
			// true those throw NoIntersectionException. So do neighbours such as [0,2] and [3,5],
			// since they share no value.
			if (!strict || Intersects(r))
				return new RangeS(Math.Min(low,  r.low),
								  Math.Max(high, r.high));
			else
				throw new NoIntersectionException();
		}

		public IRange<short> Union(IRange<short> r, bool strict)
		{
			if (!strict || Intersects(r))
				return new RangeS(Math.Min(low,  r.Low),
								  Math.Max(high, r.High));
			else
				throw new NoIntersectionException();
		}

		// INTERSECTION
		public RangeS Intersection(RangeS r)
		{
			if (Intersects(r))
				return new RangeS(Math.Max(low, r.low),
								  Math.Min(high,r.high));
			else
				throw new NoIntersectionException();
		}

		public IRange<short> Intersection(IRange<short> r)
		{
			if (Intersects(r))
				return new RangeS(Math.Max(low, r.Low),
								  Math.Min(high,r.High));
			else
				throw new NoIntersectionException();
		}

		// COMPARE
		public int CompareTo(RangeS other)
		{
			if (high == other.high
			&&  low  == other.low)  return 0;

			if (high  > other.high
			&&  low   > other.low)  return 1;

			if (high  < other.high
			&&  low   < other.low)  return -1;

			// Ranges that overlap without both limits moving the same way, such as [0,10] and
			// [2,8], are ordered by Low, then by High.
			if (low != other.low) return low < other.low ? -1 : 1;
			// The lows are equal here, and the highs must differ because the identical case
			// already returned 0. So [0,5] against [0,8] gives -1.
			return high < other.high ? -1 : 1;
		}

		// OVERRIDES
		public override bool Equals(object obj)
		{
			if (obj is RangeS)
			{
				RangeS r = (RangeS)obj;
				if (r.low  == low)    return r.high == high;
				else				  return false;
			}
			else
			{
				return false;
			}
		}

		public override int GetHashCode()
		{
			// The product of two shorts is at most 32768 * 32768 = 1,073,741,824 in magnitude, so
			// it fits an int without overflow, and equal ranges always give the same hash.
			return low * high;
		}

		public override string ToString()
		{
			return ('[' + low.ToString() + ',' + high.ToString() + ']');
		}

		public string ToString(string format)
		{
			return ('[' + low.ToString(format) + ',' + high.ToString(format) + ']');
		}

		// IRANGE MEMBERS
		double IRange.Low
		{
			get {return low;}
		}
		double IRange.High
		{
			get {return high;}
		}
		double IRange.Length
		{
			get {return Length;}
		}

		IRange IRange.Clone() {return new RangeS(this);}

		bool IRange.Includes(double a)
		{
			if (a < low)  return false;
			if (a > high) return false;
			return true;
		}

		bool IRange.Includes(IRange a)
		{
			if (a.Low < low)  return false;
			if (a.Low > high) return false;
			if (a.High < low)  return false;
			if (a.High > high) return false;
			return true;
		}

		bool IRange.Excludes(double a)
		{
			if (a < low)  return true;
			if (a > high) return true;
			return false;
		}

		bool IRange.Excludes(IRange a)
		{
			if (a.Low > high) return true;
			if (a.High < low) return true;
			return false;
		}

		double IRange.Limit(double a)
		{
			if (a > high) return high;
			if (a < low)  return low;
			return a;
		}

		bool IRange.Intersects(IRange a)
		{
			if (a.Low > high) return false;
			if (a.High < low) return false;
			return true;
		}

		IRange IRange.Intersection(IRange a)
		{
			if (a.Low > high) throw new ArgumentOutOfRangeException("Cannot intersect", "No intersection between ranges");
			if (a.High < low) throw new ArgumentOutOfRangeException("Cannot intersect", "No intersection between ranges");
			return new RangeS((short)Math.Max(low, a.Low), (short)Math.Min(high,a.High));
		}

		IRange IRange.Union(IRange a)
		{
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
			{
				throw new ArgumentOutOfRangeException("Cannot unify", "No intersection between ranges");
			}
			else
			{
				return new RangeS((short)Math.Min(low, a.Low), (short)Math.Max(high,a.High));
			}
		}

		IRange IRange.Union(IRange a, bool strict)
		{
			if (strict && (a.Low > high || a.High < low))
			{
				throw new ArgumentOutOfRangeException("Cannot unify", "No intersection between ranges");
			}
			else
			{
				return new RangeS((short)Math.Min(low, a.Low), (short)Math.Max(high,a.High));
			}
		}

		// ICOMPARABLE MEMBERS
		int IComparable.CompareTo(object a)
		{
			if (a is RangeS)
			{
				return CompareTo((RangeS)a);
			}
			else
			{
				throw new ArgumentException("Parameter passed in not a range. " +
											"Input was a " + a?.GetType().ToString(),
											"a");
			}
		}
	}
}
