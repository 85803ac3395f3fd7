/*
 * Models an interval of doubles (IntervalD) or of floats (IntervalF) whose ends are each open or
 * closed. The two structs carry the same members: parsing and formatting of bracketed text,
 * shifting and scaling by a scalar, equality over all four fields, and an explicit IRange
 * implementation. The public Includes honours open ends, while the IRange members treat both ends
 * as closed and return RangeD or RangeF results that drop the end types. The strictness of Union
 * comes from the shared static Range.UseStrictUnion.
 */
using System;

namespace BrivaVik.Ranges
{
	/// <summary>
	/// Value type: assigning or passing an interval copies all four fields, so setting Low or High
	/// on a copy leaves the original unchanged.
	/// </summary>
	public struct IntervalD: IRange
	{
		private double low;

		private double high;

		/// <summary>
		/// The constructors accept only Open or Closed here, but the MinType and MaxType setters
		/// store whatever they are given.
		/// </summary>
		private EndpointTypes minType;

		private EndpointTypes maxType;

		/// <summary>
		/// object.Equals boxes both values and calls the Equals override, which compares low, high
		/// and both end types; if that fails, the fields are compared one by one. Doubles compare
		/// exactly, so an interval built from 0.1 + 0.2 does not equal one built from 0.3.
		/// </summary>
		public static bool operator == (IntervalD r0, IntervalD r1)
		{
			if (object.Equals(r0, r1))
			{
				return true;
			}
			if (r0.low != r1.low)
			{
				return false;
			}
			if (r0.high != r1.high)
			{
				return false;
			}
			if (r0.minType != r1.minType)
			{
				return false;
			}
			if (r0.maxType != r1.maxType)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Mirror of ==: true as soon as any of the four fields differs.
		/// </summary>
		public static bool operator != (IntervalD r0, IntervalD r1)
		{
			if (object.Equals(r0, r1))
			{
				return false;
			}
			if (r0.low != r1.low)
			{
				return true;
			}
			if (r0.high != r1.high)
			{
				return true;
			}
			if (r0.minType != r1.minType)
			{
				return true;
			}
			if (r0.maxType != r1.maxType)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Shifts both ends by v and keeps both end types, e.g. (1,3] + 2 gives (3,5].
		/// </summary>
		public static IntervalD operator + (IntervalD r, double v)
		{
			return new IntervalD(r.minType, r.low + v, r.high + v, r.maxType);
		}

		public static IntervalD operator + (double v, IntervalD r)
		{
			return new IntervalD(r.minType, r.low + v, r.high + v, r.maxType);
		}

		public static IntervalD operator - (IntervalD r, double v)
		{
			return new IntervalD(r.minType, r.low - v, r.high - v, r.maxType);
		}

		/// <summary>
		/// Scales both ends without reordering them, so a negative v leaves low above high with the
		/// end types on their original sides, e.g. [1,2) * -1 gives low -1 and high -2.
		/// </summary>
		public static IntervalD operator * (IntervalD r, double v)
		{
			return new IntervalD(r.minType, r.low * v, r.high * v, r.maxType);
		}

		public static IntervalD operator * (double v, IntervalD r)
		{
			return new IntervalD(r.minType, r.low * v, r.high * v, r.maxType);
		}

		/// <summary>
		/// Division follows IEEE rules, so [1,3] / 0 gives positive infinity at both ends.
		/// </summary>
		public static IntervalD operator / (IntervalD r, double v)
		{
			return new IntervalD(r.minType, r.low / v, r.high / v, r.maxType);
		}

		/// <summary>
		/// Drops both end types and narrows the bounds to float.
		/// </summary>
		public static explicit operator RangeF(IntervalD r)
		{
			return new RangeF((float)r.low, (float)r.high);
		}

		public static explicit operator RangeD(IntervalD r)
		{
			return new RangeD(r.low, r.high);
		}

		/// <summary>
		/// Neither factory checks that low &lt;= high; OpenInterval(1, 3) leaves out 1 and 3, while
		/// ClosedInterval(1, 3) takes them in.
		/// </summary>
		public static IntervalD OpenInterval(double low, double high)
		{
			return new IntervalD('(', low, high, ')');
		}

		public static IntervalD ClosedInterval(double low, double high)
		{
			return new IntervalD('[', low, high, ']');
		}

		public double Low
		{
			get
			{
				return low;
			}
			set
			{
				low = value;
			}
		}

		public double High
		{
			get
			{
				return high;
			}
			set
			{
				high = value;
			}
		}

		/// <summary>
		/// The getter is high - low; the setter keeps low and moves high, e.g. low 2 with Length =
		/// 5 sets high to 7.
		/// </summary>
		public double Length
		{
			get
			{
				return high - low;
			}
			set
			{
				high = low + value;
			}
		}

		public EndpointTypes MaxType
		{
			get
			{
				return maxType;
			}
			set
			{
				maxType = value;
			}
		}

		public EndpointTypes MinType
		{
			get
			{
				return minType;
			}
			set
			{
				minType = value;
			}
		}

		/// <summary>
		/// Reads text such as "(1.5,2]": the first and last characters give the end types, and the
		/// text between them is split on commas, with the first two parts parsed. Every failure (an
		/// empty string, an unknown bracket, a missing comma, a bad number) comes out as
		/// ArgumentException; any parts after a second comma are ignored.
		/// </summary>
		public IntervalD(string str)
		{
			// A struct constructor must assign the whole value before it may call an instance
			// method such as getIntervalType, so every field is zeroed first.
			this = default(IntervalD);
			try
			{
				minType = getIntervalType(str[0]);
				maxType = getIntervalType(str[str.Length - 1]);
				// Strips the two bracket characters, e.g. "(1.5,2]" becomes "1.5,2".
				str = str.Substring(1, str.Length - 2);
				string[] parts = str.Split(new char[1] { ',' });
				// Numbers are parsed as double in the invariant culture, as ToString writes them.
				low = double.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
				high = double.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
				return;
			}
			catch (Exception)
			{
				throw new ArgumentException("Illegal string format.");
			}
		}

		public IntervalD(IntervalD i)
		{
			this = default(IntervalD);
			low = i.low;
			minType = i.minType;
			high = i.high;
			maxType = i.maxType;
		}

		/// <summary>
		/// getIntervalType accepts either bracket of a kind on either side, so '(' given as the
		/// high end also means Open. Its exceptions are rethrown with a message that names the bad
		/// argument; low and high are stored unchecked.
		/// </summary>
		public IntervalD(char lowEndpointType, double low, double high, char highEndpointType)
		{
			this = default(IntervalD);
			try
			{
				minType = getIntervalType(lowEndpointType);
			}
			catch (Exception)
			{
				throw new ArgumentOutOfRangeException("lowEndpointType must be '(', '[', or ' '");
			}
			try
			{
				maxType = getIntervalType(highEndpointType);
			}
			catch (Exception)
			{
				throw new ArgumentOutOfRangeException("highEndpointType must be ')', ']', or ' '");
			}
			this.low = low;
			this.high = high;
		}

		/// <summary>
		/// An enum variable can hold any integer, so both types are checked against the two named
		/// values. The low type is checked first, so when both are bad the message names
		/// lowEndpointType.
		/// </summary>
		public IntervalD(EndpointTypes lowEndpointType, double low, double high, EndpointTypes highEndpointType)
		{
			this = default(IntervalD);
			if (lowEndpointType == EndpointTypes.Open || lowEndpointType == EndpointTypes.Closed)
			{
				minType = lowEndpointType;
				if (highEndpointType != EndpointTypes.Open && highEndpointType != EndpointTypes.Closed)
				{
					throw new ArgumentOutOfRangeException("highEndpointType must be Closed or Open");
				}
				maxType = highEndpointType;
				this.low = low;
				this.high = high;
				return;
			}
			throw new ArgumentOutOfRangeException("lowEndpointType must be Closed or Open");
		}

		/// <summary>
		/// Maps an opening or a closing bracket of the same shape to the same type; any other
		/// character, a space included, throws.
		/// </summary>
		private EndpointTypes getIntervalType(char a)
		{
			switch (a)
			{

				case '(':
				case ')':
					return EndpointTypes.Open;
				case '[':
				case ']':
					return EndpointTypes.Closed;
				default:
					throw new ArgumentOutOfRangeException("Illegal EndpointType");
			}
		}

		public IntervalD Clone()
		{
			return new IntervalD(this);
		}

		/// <summary>
		/// Honours the end types. Tracing (1,3]: f = 1 equals low at an open end and falls through
		/// to false; f = 3 equals high at a closed end and returns true; f = 3.5 is above high and
		/// returns false.
		/// </summary>
		public bool Includes(double f)
		{
			if (f < low)
			{
				return false;
			}
			if (f != low || minType != EndpointTypes.Open)
			{
				if (high < f)
				{
					return false;
				}
				if (high == f && maxType == EndpointTypes.Open)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		/// <summary>
		/// The exact complement of the public Includes, so the end types count here as well.
		/// </summary>
		public bool Excludes(double f)
		{
			return Includes(f) == false;
		}

		/// <summary>
		/// Only a boxed IntervalD can match, so an IntervalF or a Range with the same bounds
		/// returns false; all four fields must match exactly.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is IntervalD)
			{
				IntervalD other = (IntervalD)obj;
				if (other.minType == minType && other.low == low && other.high == high)
				{
					return other.maxType == maxType;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// The product of the bounds truncated toward zero, e.g. [2,3.5] gives 7. Equal intervals
		/// give equal hashes, while different ones such as [1,6] and [2,3] can share one (6).
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(low * high);
		}

		/// <summary>
		/// Always writes square brackets whatever the end types, so parsing this output with the
		/// string constructor gives a closed interval; the bounds use the invariant culture.
		/// </summary>
		public override string ToString()
		{
			return '[' + low.ToString(System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(System.Globalization.CultureInfo.InvariantCulture) + ']';
		}

		/// <summary>
		/// format applies to both bounds, e.g. "F2" on [1,2.5] gives "[1.00,2.50]".
		/// </summary>
		public string ToString(string format)
		{
			return '[' + low.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ']';
		}

		double IRange.Low
		{
			get
			{
				return low;
			}
		}

		double IRange.High
		{
			get
			{
				return high;
			}
		}

		double IRange.Length
		{
			get
			{
				return Length;
			}
		}

		IRange IRange.Clone()
		{
			return new IntervalD(this);
		}

		/// <summary>
		/// Unlike the public Includes, this ignores the end types and treats both ends as closed,
		/// so for (1,3] the value 1 counts as included.
		/// </summary>
		bool IRange.Includes(double a)
		{
			if (a < low)
			{
				return false;
			}
			if (a > high)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// True only when both ends of a lie within [low, high], with end types ignored; e.g.
		/// [0,10] includes [2,3] but not [2,12].
		/// </summary>
		bool IRange.Includes(IRange a)
		{
			if (a.Low < low)
			{
				return false;
			}
			if (a.Low > high)
			{
				return false;
			}
			if (a.High < low)
			{
				return false;
			}
			if (a.High > high)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// With both ends treated as closed, a value equal to low or high is not excluded.
		/// </summary>
		bool IRange.Excludes(double a)
		{
			if (a < low)
			{
				return true;
			}
			if (a > high)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// True only when a lies wholly to one side; ranges that merely touch, such as [0,2] and
		/// [2,5], are not excluded.
		/// </summary>
		bool IRange.Excludes(IRange a)
		{
			if (a.Low > high)
			{
				return true;
			}
			if (a.High < low)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clamps a into [low, high], e.g. 12 on [0,10] gives 10 and -1 gives 0.
		/// </summary>
		double IRange.Limit(double a)
		{
			if (a > high)
			{
				return high;
			}
			if (a < low)
			{
				return low;
			}
			return a;
		}

		/// <summary>
		/// Touching ends count as intersecting: [0,2] meets [2,5].
		/// </summary>
		bool IRange.Intersects(IRange a)
		{
			if (a.Low > high)
			{
				return false;
			}
			if (a.High < low)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// Returns the overlap as a RangeD without end types, e.g. [0,5] with [3,8] gives [3,5],
		/// and [0,3] with [3,8] gives the single point [3,3]. Disjoint ranges throw
		/// NoIntersectionException.
		/// </summary>
		IRange IRange.Intersection(IRange a)
		{
			if (a.Low <= high && a.High >= low)
			{
				return new RangeD(Math.Max(low, a.Low), Math.Min(high, a.High));
			}
			throw new NoIntersectionException();
		}

		/// <summary>
		/// Spans from the smaller low to the larger high. While Range.UseStrictUnion is false, any
		/// gap is bridged, so [0,1] with [4,5] gives [0,5]; while it is true, that same case
		/// throws.
		/// </summary>
		IRange IRange.Union(IRange a)
		{
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
			{
				throw new NoIntersectionException();
			}
			return new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
		}

		/// <summary>
		/// Works like the one-argument Union, but b sets strictness in place of the shared static
		/// flag.
		/// </summary>
		IRange IRange.Union(IRange a, bool b)
		{
			if (b && (a.Low > high || a.High < low))
			{
				throw new NoIntersectionException();
			}
			return new RangeD(Math.Min(low, a.Low), Math.Max(high, a.High));
		}

		/// <summary>
		/// Each struct has its own nested enum, so IntervalD.EndpointTypes and
		/// IntervalF.EndpointTypes are distinct types and cannot be passed for each other.
		/// </summary>
		public enum EndpointTypes
		{
			Open = 0,
			Closed = 1,
		}
	}
	/// <summary>
	/// The float counterpart of IntervalD, with the same members and rules; its IRange members
	/// widen its bounds to double and return RangeF results.
	/// </summary>
	public struct IntervalF: IRange
	{
		private float low;

		private float high;

		private EndpointTypes minType;

		private EndpointTypes maxType;

		public static bool operator == (IntervalF r0, IntervalF r1)
		{
			if (object.Equals(r0, r1))
			{
				return true;
			}
			if (r0.low != r1.low)
			{
				return false;
			}
			if (r0.high != r1.high)
			{
				return false;
			}
			if (r0.minType != r1.minType)
			{
				return false;
			}
			if (r0.maxType != r1.maxType)
			{
				return false;
			}
			return true;
		}

		public static bool operator != (IntervalF r0, IntervalF r1)
		{
			if (object.Equals(r0, r1))
			{
				return false;
			}
			if (r0.low != r1.low)
			{
				return true;
			}
			if (r0.high != r1.high)
			{
				return true;
			}
			if (r0.minType != r1.minType)
			{
				return true;
			}
			if (r0.maxType != r1.maxType)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Adding in float rounds to float precision, e.g. adding 0.1f to 1e8f leaves the bound
		/// unchanged.
		/// </summary>
		public static IntervalF operator + (IntervalF r, float v)
		{
			return new IntervalF(r.minType, r.low + v, r.high + v, r.maxType);
		}

		public static IntervalF operator + (float v, IntervalF r)
		{
			return new IntervalF(r.minType, r.low + v, r.high + v, r.maxType);
		}

		public static IntervalF operator - (IntervalF r, float v)
		{
			return new IntervalF(r.minType, r.low - v, r.high - v, r.maxType);
		}

		public static IntervalF operator * (IntervalF r, float v)
		{
			return new IntervalF(r.minType, r.low * v, r.high * v, r.maxType);
		}

		public static IntervalF operator * (float v, IntervalF r)
		{
			return new IntervalF(r.minType, r.low * v, r.high * v, r.maxType);
		}

		public static IntervalF operator / (IntervalF r, float v)
		{
			return new IntervalF(r.minType, r.low / v, r.high / v, r.maxType);
		}

		/// <summary>
		/// Drops both end types; the bounds stay float and are not rounded further.
		/// </summary>
		public static explicit operator RangeF(IntervalF r)
		{
			return new RangeF(r.low, r.high);
		}

		/// <summary>
		/// Widening float to double is exact, so the RangeD holds exactly the float bounds.
		/// </summary>
		public static explicit operator RangeD(IntervalF r)
		{
			return new RangeD(r.low, r.high);
		}

		public static IntervalF OpenInterval(float low, float high)
		{
			return new IntervalF('(', low, high, ')');
		}

		public static IntervalF ClosedInterval(float low, float high)
		{
			return new IntervalF('[', low, high, ']');
		}

		public float Low
		{
			get
			{
				return low;
			}
			set
			{
				low = value;
			}
		}

		public float High
		{
			get
			{
				return high;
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
				return high - low;
			}
			set
			{
				high = low + value;
			}
		}

		public EndpointTypes MaxType
		{
			get
			{
				return maxType;
			}
			set
			{
				maxType = value;
			}
		}

		public EndpointTypes MinType
		{
			get
			{
				return minType;
			}
			set
			{
				minType = value;
			}
		}

		/// <summary>
		/// Parses with float.Parse in the invariant culture, so a value such as "0.1" is rounded to
		/// the nearest float.
		/// </summary>
		public IntervalF(string str)
		{
			this = default(IntervalF);
			try
			{
				minType = getIntervalType(str[0]);
				maxType = getIntervalType(str[str.Length - 1]);
				str = str.Substring(1, str.Length - 2);
				string[] parts = str.Split(new char[1] { ',' });
				low = float.Parse(parts[0], System.Globalization.CultureInfo.InvariantCulture);
				high = float.Parse(parts[1], System.Globalization.CultureInfo.InvariantCulture);
				return;
			}
			catch (Exception)
			{
				throw new ArgumentException("Illegal string format.");
			}
		}

		public IntervalF(IntervalF i)
		{
			this = default(IntervalF);
			low = i.low;
			minType = i.minType;
			high = i.high;
			maxType = i.maxType;
		}

		/// <summary>
		/// As in IntervalD, either bracket of a kind is accepted on either side, and failures are
		/// rethrown naming the bad argument.
		/// </summary>
		public IntervalF(char lowEndpointType, float low, float high, char highEndpointType)
		{
			this = default(IntervalF);
			try
			{
				minType = getIntervalType(lowEndpointType);
			}
			catch (Exception)
			{
				throw new ArgumentOutOfRangeException("lowEndpointType must be '(', '[', or ' '");
			}
			try
			{
				maxType = getIntervalType(highEndpointType);
			}
			catch (Exception)
			{
				throw new ArgumentOutOfRangeException("highEndpointType must be ')', ']', or ' '");
			}
			this.low = low;
			this.high = high;
		}

		/// <summary>
		/// Both types must be one of the two named values; the low type is checked first.
		/// </summary>
		public IntervalF(EndpointTypes lowEndpointType, float low, float high, EndpointTypes highEndpointType)
		{
			this = default(IntervalF);
			if (lowEndpointType == EndpointTypes.Open || lowEndpointType == EndpointTypes.Closed)
			{
				minType = lowEndpointType;
				if (highEndpointType != EndpointTypes.Open && highEndpointType != EndpointTypes.Closed)
				{
					throw new ArgumentOutOfRangeException("highEndpointType must be Closed or Open");
				}
				maxType = highEndpointType;
				this.low = low;
				this.high = high;
				return;
			}
			throw new ArgumentOutOfRangeException("lowEndpointType must be Closed or Open");
		}

		private EndpointTypes getIntervalType(char a)
		{
			switch (a)
			{

				case '(':
				case ')':
					return EndpointTypes.Open;
				case '[':
				case ']':
					return EndpointTypes.Closed;
				default:
					throw new ArgumentOutOfRangeException("Illegal EndpointType");
			}
		}

		public IntervalF Clone()
		{
			return new IntervalF(this);
		}

		/// <summary>
		/// Follows the same end-type rules as IntervalD.Includes: for [1,3) the value 1 is included
		/// and 3 is not.
		/// </summary>
		public bool Includes(float f)
		{
			if (f < low)
			{
				return false;
			}
			if (f != low || minType != EndpointTypes.Open)
			{
				if (high < f)
				{
					return false;
				}
				if (high == f && maxType == EndpointTypes.Open)
				{
					return false;
				}
				return true;
			}
			return false;
		}

		public bool Excludes(float f)
		{
			return Includes(f) == false;
		}

		/// <summary>
		/// Only a boxed IntervalF can match; an IntervalD with equal bounds returns false.
		/// </summary>
		public override bool Equals(object obj)
		{
			if (obj is IntervalF)
			{
				IntervalF other = (IntervalF)obj;
				if (other.minType == minType && other.low == low && other.high == high)
				{
					return other.maxType == maxType;
				}
				return false;
			}
			return false;
		}

		/// <summary>
		/// The same truncated product as IntervalD, computed in float before the cast.
		/// </summary>
		public override int GetHashCode()
		{
			return (int)(low * high);
		}

		public override string ToString()
		{
			return '[' + low.ToString(System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(System.Globalization.CultureInfo.InvariantCulture) + ']';
		}

		public string ToString(string format)
		{
			return '[' + low.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ',' + high.ToString(format, System.Globalization.CultureInfo.InvariantCulture) + ']';
		}

		double IRange.Low
		{
			get
			{
				return low;
			}
		}

		double IRange.High
		{
			get
			{
				return high;
			}
		}

		double IRange.Length
		{
			get
			{
				return Length;
			}
		}

		IRange IRange.Clone()
		{
			return new IntervalF(this);
		}

		/// <summary>
		/// Both ends are treated as closed here, as in IntervalD, whatever MinType and MaxType say.
		/// </summary>
		bool IRange.Includes(double a)
		{
			if (a < low)
			{
				return false;
			}
			if (a > high)
			{
				return false;
			}
			return true;
		}

		bool IRange.Includes(IRange a)
		{
			if (a.Low < low)
			{
				return false;
			}
			if (a.Low > high)
			{
				return false;
			}
			if (a.High < low)
			{
				return false;
			}
			if (a.High > high)
			{
				return false;
			}
			return true;
		}

		bool IRange.Excludes(double a)
		{
			if (a < low)
			{
				return true;
			}
			if (a > high)
			{
				return true;
			}
			return false;
		}

		bool IRange.Excludes(IRange a)
		{
			if (a.Low > high)
			{
				return true;
			}
			if (a.High < low)
			{
				return true;
			}
			return false;
		}

		/// <summary>
		/// Clamps a into [low, high], with the float bounds widened to double in the result.
		/// </summary>
		double IRange.Limit(double a)
		{
			if (a > high)
			{
				return high;
			}
			if (a < low)
			{
				return low;
			}
			return a;
		}

		bool IRange.Intersects(IRange a)
		{
			if (a.Low > high)
			{
				return false;
			}
			if (a.High < low)
			{
				return false;
			}
			return true;
		}

		/// <summary>
		/// The double results of Math.Max and Math.Min are narrowed back to float, so a bound taken
		/// from a double range may round, e.g. an a.Low of 0.1 becomes the float nearest 0.1.
		/// </summary>
		IRange IRange.Intersection(IRange a)
		{
			if (a.Low <= high && a.High >= low)
			{
				return new RangeF((float)Math.Max(low, a.Low), (float)Math.Min(high, a.High));
			}
			throw new NoIntersectionException();
		}

		/// <summary>
		/// Strictness comes from the shared Range.UseStrictUnion, as in IntervalD; the result is a
		/// RangeF.
		/// </summary>
		IRange IRange.Union(IRange a)
		{
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
			{
				throw new NoIntersectionException();
			}
			return new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
		}

		IRange IRange.Union(IRange a, bool b)
		{
			if (b && (a.Low > high || a.High < low))
			{
				throw new NoIntersectionException();
			}
			return new RangeF((float)Math.Min(low, a.Low), (float)Math.Max(high, a.High));
		}

		public enum EndpointTypes
		{
			Open = 0,
			Closed = 1,
		}
	}
}
