/*
 * Holds an inclusive interval of signed 8-bit integers as a Low/High pair, with the same
 * containment, overlap, union, intersection, arithmetic and parsing operations as the 16-bit
 * range. The sbyte and int constructors order the pair so Low is never above High. The int
 * constructor also rejects values outside -128..127, which is where every integer arithmetic
 * result gets checked. Explicit conversions bring ranges of other element types down to sbyte, and
 * the explicit IRange members give a double-based view so element types can be mixed.
 */
using System;
using System.IO;
using System.ComponentModel;

using BrivaVik.Ranges;

namespace BrivaVik.Ranges
{
	/// <summary>
	/// RangeSB is a struct that represents a range of sbyte values from Low to High.
	/// The constructors decide from the given values which is the Low and High value.
	/// </summary>
	[TypeConverter(typeof(Converters.RangeSByteConverter))]
	public struct RangeSB : IComparable, IComparable<RangeSB>, IRange<sbyte>, IRange
	{
		// VARIABLES
		sbyte	low;
		sbyte	high;

		// GENERAL
		public static bool operator ==(RangeSB r0, RangeSB r1)
		{
			if (object.Equals(r0, r1)) return true;
			if (r0.low  != r1.low)	   return false;
			if (r0.high != r1.high)	   return false;

			return true;
		}

		public static bool operator !=(RangeSB r0, RangeSB r1)
		{
			if (object.Equals(r0, r1)) return false;
			if (r0.low  != r1.low)	   return true;
			if (r0.high != r1.high)	   return true;

			return false;
		}

		// INT
		public static RangeSB operator +(RangeSB r, sbyte i)
		{
			// sbyte + sbyte is evaluated as int, so the int constructor catches overflow:
			// [100,120] + 10 throws. A negative operand moves the range down, so [0,5] + -3 gives
			// [-3,2].
			return new RangeSB(r.low+i, r.high+i);
		}

		public static RangeSB operator +(sbyte i, RangeSB r)
		{
			return new RangeSB(r.low+i, r.high+i);
		}

		public static RangeSB operator -(RangeSB r, sbyte i)
		{
			return new RangeSB(r.low-i, r.high-i);
		}

		public static RangeSB operator *(RangeSB r, sbyte i)
		{
			// A negative factor reverses the limits, and the constructor swaps them back: [2,5] *
			// -2 computes -4 and -10 and stores [-10,-4].
			return new RangeSB(r.low*i, r.high*i);
		}

		public static RangeSB operator *(sbyte i, RangeSB r)
		{
			return new RangeSB(r.low*i, r.high*i);
		}

		public static RangeSB operator /(RangeSB r, sbyte i)
		{
			// Division truncates toward zero. [-128,0] / -1 computes 128 for the first limit,
			// which is outside sbyte and throws ArgumentOutOfRangeException. A divisor of 0 throws
			// DivideByZeroException.
			return new RangeSB(r.low/i, r.high/i);
		}

		// DOUBLE
		public static RangeD operator +(RangeSB r, double d)
		{
			return new RangeD(r.low + d, r.high + d);
		}

		public static RangeD operator +(double d, RangeSB r)
		{
			return new RangeD(r.low + d, r.high + d);
		}

		public static RangeD operator -(RangeSB r, double d)
		{
			return new RangeD(r.low - d, r.high - d);
		}

		public static RangeD operator *(RangeSB r, double d)
		{
			return new RangeD(r.low * d, r.high * d);
		}

		public static RangeD operator *(double d, RangeSB r)
		{
			return new RangeD(r.low * d, r.high * d);
		}

		public static RangeD operator /(RangeSB r, double d)
		{
			// With d = 0.0 the quotients are infinities, or NaN for a zero limit, because double
			// division does not throw.
			return new RangeD(r.low / d, r.high / d);
		}

		public static explicit operator RangeSB(RangeS r)
		{
			// Each limit is narrowed with a plain cast, which in an unchecked context keeps the
			// low eight bits instead of failing. For example, RangeS [100,200] yields 100 and -56,
			// stored as [-56,100].
			return new RangeSB((sbyte)r.Low, (sbyte)r.High);
		}

		public static explicit operator RangeSB(RangeI r)
		{
			return new RangeSB((sbyte)r.Low, (sbyte)r.High);
		}

		public static explicit operator RangeSB(RangeF r)
		{
			return new RangeSB((sbyte)r.Low, (sbyte)r.High);
		}

		public static explicit operator RangeSB(RangeD r)
		{
			return new RangeSB((sbyte)r.Low, (sbyte)r.High);
		}

		// PARSE
		public static RangeSB Parse(string str)
		{
			str = str.Trim();
			if (str[0] == '[')
			{
				if (str[str.Length-1] == ']')
				{
					// The bracket check above makes Strip remove exactly the outer pair.
					// SByte.Parse then throws OverflowException for "[0,300]" and FormatException
					// for a part that is not a number.
					string[] a = Strip(str).Split(new char[] {','});
					if (a.Length == 2)
					{
						return new RangeSB(SByte.Parse(a[0]), SByte.Parse(a[1]));
					}
				}
			}

			throw new Exception(
				"The parameter \"str\" to the method <" + typeof(RangeSB).Name +
				".Parse> cannot be parsed. "                 +
				"The value of str is: \"" + str  + "\", " +
				"when it should be: \"[<Number>,<Number>]\".");
		}

		public static RangeSB Load(BinaryReader br)
		{
			return new RangeSB(br);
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
		public static RangeSB Round(IRange range)
		{
			// Halves round to the nearest even integer, so a range over 0.5 and 1.5 becomes [0,2]
			// rather than [1,2].
			return new RangeSB((sbyte)Math.Round(range.Low),
							   (sbyte)Math.Round(range.High));
		}

		// PROPERTIES
		[DescriptionAttribute("Low limit of the range")]
		[Browsable(true)]
		public sbyte Low
		{
			get {return low;}
		}
		[DescriptionAttribute("High limit of the range")]
		[Browsable(true)]
		public sbyte High
		{
			get {return high;}
		}
		[DescriptionAttribute("Length of the range")]
		[Browsable(true)]
		public int Length
		{
			// This is an int because high - low can reach 255, which an sbyte cannot hold.
			get {return high - low;}
		}

		// CONSTRUCTORS
		public RangeSB(RangeSB r)
		{
			low  = r.low;
			high = r.high;
		}

		public RangeSB(IRange r)
		{
			if (r == null) throw new ArgumentNullException("The IRange <r> cannot be null.");
			low  = (sbyte)r.Low;
			high = (sbyte)r.High;
		}

		public RangeSB(sbyte low, sbyte high)
		{
			// When both limits are equal, the else branch stores the same value twice, which gives
			// a one-value range.
			if (high > low) {this.low = low; this.high = high;}
			else			{this.low = high; this.high = low;}
		}

		public RangeSB(int low, int high)
		{
			if (low < sbyte.MinValue || sbyte.MaxValue < low)
				throw new ArgumentOutOfRangeException (
					"The given value exceeds the boundaries " +
					"supported by the range type <RangeN>. " +
					"The given value for the Low limit was <" +
					low + ">.");

			if (high < sbyte.MinValue || sbyte.MaxValue < high) 
				throw new ArgumentOutOfRangeException (
					"The given value exceeds the boundaries " +
					"supported by the range type <RangeN>. " +
					"The given value for the High limit was <" +
					high + ">.");

			if (high > low) {this.low = (sbyte)low; this.high = (sbyte)high;}
			else			{this.low = (sbyte)high; this.high = (sbyte)low;}
		}

		RangeSB(BinaryReader a)
		{
			// Reads one byte per limit, Low first. A stream that ends early throws
			// EndOfStreamException.
			sbyte low  = a.ReadSByte();
			sbyte high = a.ReadSByte();

			// Unlike the value constructors, this one treats a reversed pair as corrupt data
			// instead of swapping it.
			if (low > high)
			{
				throw new Exception("Invalid stream data: the Low limit of the range is greater than its High limit.");
			}

			this.low  = low;
			this.high = high;
		}

		// CLONE
		public RangeSB Clone()
		{
			return new RangeSB(this);
		}

		// INCLUDES
		public bool Includes(sbyte i)
		{
			if (high < i) return false;
			if (i    < low)  return false;
			return true;
		}

		// EXCLUDES
		public bool Excludes(sbyte i)
		{
			return !Includes(i);
		}

		// INCLUDES
		public bool Includes(RangeSB r)
		{
			// This is containment, not overlap: [0,10] includes [2,8], but [2,8] does not include
			// [0,10]. Excludes returns the opposite of this answer.
			if (r.high > high) return false;
			if (r.low  < low)  return false;
			return true;
		}

		// INCLUDES
		public bool Includes(IRange<sbyte> r)
		{
			if (r.High > high) return false;
			if (r.Low  < low)  return false;
			return true;
		}

		// EXCLUDES
		public bool Excludes(RangeSB r)
		{
			return !Includes(r);
		}
		// EXCLUDES
		public bool Excludes(IRange<sbyte> r)
		{
			return !Includes(r);
		}

		// LIMIT
		public sbyte Limit(sbyte i)
		{
			if (i > high) return high;
			if (i < low)  return low;
			return i;
		}

		// INTERSECTS
		public bool Intersects(RangeSB r)
		{
			if (!Includes(r.low))
				if (!Includes(r.high))
					return r.Includes(this);

			return true;
		}

		public bool Intersects(IRange<sbyte> r)
		{
			if (!Includes(r.Low))
				if (!Includes(r.High))
					return r.Includes(this);

			return true;
		}

		// UNION
		public RangeSB Union(RangeSB r)
		{
			return Union(r, true);
		}

		public IRange<sbyte> Union(IRange<sbyte> r)
		{
			return Union(r, true);
		}

		public RangeSB Union(RangeSB r, bool strict)
		{
			if (!strict || Intersects(r))
				return new RangeSB(Math.Min(low,  r.low),
								   Math.Max(high, r.high));
			else
				throw new NoIntersectionException();
		}

		public IRange<sbyte> Union(IRange<sbyte> r, bool strict)
		{
			if (!strict || Intersects(r))
				return new RangeSB(Math.Min(low,  r.Low),
								   Math.Max(high, r.High));
			else
				throw new NoIntersectionException();
		}

		// INTERSECTION
		public RangeSB Intersection(RangeSB r)
		{
			// The shared part runs from the larger Low to the smaller High: [-10,5] and [0,20]
			// give [0,5]. Ranges that touch at one value, such as [0,5] and [5,9], give [5,5].
			if (Intersects(r))
				return new RangeSB(Math.Max(low, r.low),
								   Math.Min(high,r.high));
			else
				throw new NoIntersectionException();
		}

		public IRange<sbyte> Intersection(IRange<sbyte> r)
		{
			if (Intersects(r))
				return new RangeSB(Math.Max(low, r.Low),
								   Math.Min(high,r.High));
			else
				throw new NoIntersectionException();
		}

		// COMPARE
		public int CompareTo(RangeSB other)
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
			return high < other.high ? -1 : 1;
		}

		// OVERRIDES
		public override bool Equals(object obj)
		{
			// Only a boxed RangeSB can match, so a RangeS or another IRange with the same limits
			// returns false.
			if (obj is RangeSB)
			{
				RangeSB r = (RangeSB)obj;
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
			// The product is at most 128 * 128 = 16384 in magnitude, so it cannot overflow an int.
			return low * high;
		}

		public override string ToString()
		{
			return ('[' + low.ToString() + ',' + high.ToString() + ']');
		}

		public string ToString(string format)
		{
			// The format applies to each limit separately: with "X2", [-1,10] gives "[FF,0A]".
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

		IRange IRange.Clone() {return new RangeSB(this);}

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
			// This tests disjointness, not lack of containment. Against [0,5], [3,8] is not
			// excluded here, while the typed Excludes reports it excluded because it is not wholly
			// contained.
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
			// The limits are compared as doubles and cast back with truncation toward zero: [0,10]
			// with [2.7,3.9] gives [2,3]. Disjoint input throws ArgumentOutOfRangeException here,
			// where the typed Intersection throws NoIntersectionException.
			return new RangeSB((sbyte)Math.Max(low, a.Low), (sbyte)Math.Min(high,a.High));
		}

		IRange IRange.Union(IRange a)
		{
			// Strictness is read from Range.UseStrictUnion on each call; the two-argument overload
			// below takes it as a parameter instead. A gap counts only when the ranges share no
			// value, so [0,2] and [2.0,5] are treated as overlapping.
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
			{
				throw new ArgumentOutOfRangeException("Cannot unify", "No intersection between ranges");
			}
			else
			{
				return new RangeSB((sbyte)Math.Min(low, a.Low), (sbyte)Math.Max(high,a.High));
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
				return new RangeSB((sbyte)Math.Min(low, a.Low), (sbyte)Math.Max(high,a.High));
			}
		}

		// ICOMPARABLE MEMBERS
		int IComparable.CompareTo(object a)
		{
			if (a is RangeSB)
			{
				return CompareTo((RangeSB)a);
			}
			else
			{
				// Null also ends here, and its message just stops after "Input was a ".
				throw new ArgumentException("Parameter passed in not a range. " +
											"Input was a " + a?.GetType().ToString(),
											"a");
			}
		}
	}
}
