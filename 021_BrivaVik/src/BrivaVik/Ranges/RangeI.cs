/*
 * Holds a closed range of ints with the same containment, overlap, clamping, union and
 * intersection operations as the other range structs, plus string parsing, binary loading and
 * change notification. The Low and High setters keep the ends ordered by carrying the other end
 * along at the old length. They then raise Changed through Change, which swallows any handler
 * exception. Constructors and operators reorder the ends through the two-value constructor, and
 * every constructor starts with no subscribers. RangeIConverter, attached by attribute, lets
 * component-model tools such as a property grid show the value as "[low,high]" text and parse it
 * back with Parse.
 */
using System;
using System.ComponentModel;
using System.Globalization;
using System.IO;
using Converters;

namespace BrivaVik.Ranges
{
	[TypeConverterAttribute(typeof(RangeIConverter))]
	public struct RangeI : IRange, IChangeable
	{
		double IRange.Low { get { return (low); } }
		double IRange.High { get { return (high); } }
		double IRange.Length { get { return (Length); } }

		IRange IRange.Clone() { return new RangeI(this); }
		#region Operators

		/// <summary>
		/// Boxing through object.Equals ends in the Equals override, so the onChange field takes no
		/// part in equality.
		/// </summary>
		public static bool operator ==(RangeI r0, RangeI r1)
		{
			if (object.Equals(r0, r1))
				return true;
			if (r0.low != r1.low)
				return false;
			if (r0.high != r1.high)
				return false;
			return true;
		}

		public static bool operator !=(RangeI r0, RangeI r1)
		{
			if (object.Equals(r0, r1))
				return false;
			if (r0.low != r1.low)
				return true;
			if (r0.high != r1.high)
				return true;
			return false;
		}

		public static RangeI operator +(RangeI r, int i)
		{
			return (new RangeI(r.low + i, r.high + i));
		}
		public static RangeI operator +(int i, RangeI r)
		{
			return (new RangeI(r.low + i, r.high + i));
		}
		public static RangeI operator -(RangeI r, int i)
		{
			return (new RangeI(r.low - i, r.high - i));
		}
		public static RangeI operator *(RangeI r, int i)
		{
			// The constructor reorders the product of a negative factor: [1,3] * -2 gives [-6,-2].
			return (new RangeI(r.low * i, r.high * i));
		}
		public static RangeI operator *(int i, RangeI r)
		{
			return (new RangeI(r.low * i, r.high * i));
		}
		/// <summary>
		/// Integer division truncates each end toward zero, so [-3,7] / 2 gives [-1,3]; a zero
		/// divisor throws DivideByZeroException.
		/// </summary>
		public static RangeI operator /(RangeI r, int i)
		{
			return (new RangeI(r.low / i, r.high / i));
		}

		/// <summary>
		/// The double overloads promote both int ends and return a RangeD.
		/// </summary>
		public static RangeD operator +(RangeI r, double d)
		{
			return (new RangeD(r.low + d, r.high + d));
		}
		public static RangeD operator +(double d, RangeI r)
		{
			return (new RangeD(r.low + d, r.high + d));
		}
		public static RangeD operator -(RangeI r, double d)
		{
			return (new RangeD(r.low - d, r.high - d));
		}
		public static RangeD operator *(RangeI r, double d)
		{
			return (new RangeD(r.low * d, r.high * d));
		}
		public static RangeD operator *(double d, RangeI r)
		{
			return (new RangeD(r.low * d, r.high * d));
		}
		public static RangeD operator /(RangeI r, double d)
		{
			return (new RangeD(r.low / d, r.high / d));
		}

		public static explicit operator RangeS(RangeI r)
		{
			return (new RangeS((short)r.low, (short)r.high));
		}
		public static explicit operator RangeF(RangeI r)
		{
			return (new RangeF((float)r.low, (float)r.high));

		}
		public static explicit operator RangeD(RangeI r)
		{
			return (new RangeD((double)r.low, (double)r.high));

		}
		/// <summary>
		/// Expects the ToString shape after trimming, e.g. " [2,5] ". The two parts go through
		/// int.Parse, which accepts surrounding spaces, and the constructor reorders them, so
		/// "[5,2]" yields [2,5]. Any other shape, or a part count other than two, throws the
		/// general Exception below. An empty or all-space string fails earlier, at str[0], with an
		/// index exception.
		/// </summary>
		public static RangeI Parse(string str)
		{
			str = str.Trim();
			if (str[0] == '[' && str[str.Length - 1] == ']')
			{
				string s = DeBracket(str);
				string[] arr = s.Split(',');
				if (arr.Length == 2)
				{
					return (new RangeI(int.Parse(arr[0]), int.Parse(arr[1])));
				}
			}
			throw new Exception("Failed to parse " + typeof(RangeI).Name + " from '" + str + "'");
		}
		/// <summary>
		/// Reads two Int32 values in order, low then high, as the private constructor expects.
		/// </summary>
		public static RangeI Load(BinaryReader br)
		{
			return (new RangeI(br));
		}
		/// <summary>
		/// Strips one bracket pair only when both brackets are present; Parse has already checked
		/// this, so here it just cuts off the first and last characters.
		/// </summary>
		private static string DeBracket(string str)
		{
			if (str.Length > 1 && str[0] == '[' && str[str.Length - 1] == ']')
				return str.Substring(1, str.Length - 2);
			return str;
		}
		#endregion //Operators

		/// <summary>
		/// Math.Round rounds midpoints to even, so [2.5,3.5] becomes [2,4]; the constructor then
		/// orders the ends.
		/// </summary>
		public static RangeI Round(IRange range)
		{
			return (new RangeI((int)Math.Round(range.Low), (int)Math.Round(range.High)));
		}

		private int low;
		private int high;
		/// <summary>
		/// Backing delegate for Changed; every constructor sets it to null, so new values start
		/// without subscribers.
		/// </summary>
		private EventHandler onChange;

		public event EventHandler Changed
		{
			add { onChange += value; }
			remove { onChange -= value; }
		}

		[Browsable(true), Description("Low limit of the range")]
		public int Low
		{
			get
			{
				return (low);
			}
			set
			{
				// Returning on an unchanged value means no Changed event is raised.
				if (low == value)
					return;
				// The length is taken before the write so that high can be pushed up by it. With
				// [2,5], setting Low to 10 gives len 3 and then [10,13]; setting Low to 4 leaves
				// high at 5.
				uint len = (uint)(high - low); //not LengthU;
				low = value;
				if (high < low)
				{
					high = low + (int)len;
				}
				Change(this, null);
			}
		}
		[Browsable(true), Description("High limit of the range")]
		public int High
		{
			get
			{
				return (high);
			}
			set
			{
				if (high == value) return;
				// Mirrors the Low setter: with [2,5], setting High to 0 moves low to -3, keeping
				// the length of 3.
				uint len = (uint)(high - low); //not LengthU;
				high = value;
				if (high < low)
				{
					low = high - (int)len;
				}
				Change(this, null);
			}
		}
		[Browsable(true), Description("Length of the range")]
		public uint Length
		{
			get
			{
				return (uint)(high - low);
			}
			set
			{
				// The value is unsigned, so only zero is refused here. High moves relative to low,
				// and unlike Low and High this setter raises no Changed event.
				if (value < 1)
				{
					throw new ArgumentOutOfRangeException("value", "Length must be at least 1.");
				}
				high = (int)(low + value);
			}
		}

		/// <summary>
		/// This is a 'C'opy 'C'onstructor for the type RangeI.  copies the values in the parameter.
		/// </summary>
		/// <param name="r"></param>
		public RangeI(RangeI r)
		{
			low = r.low;
			high = r.high;
			onChange = null;
		}
		public RangeI(IRange r)
		{
			// r is an interface, so a boxed range can arrive here as null; its double ends are
			// truncated toward zero and not reordered.
			if (r == null)
			{
				throw new ArgumentNullException("Range");
			}
			low = (int)r.Low;
			high = (int)r.High;
			onChange = null;
		}
		public RangeI(int low, int high)
		{
			// Ordered ends are kept and others are swapped, so new RangeI(5,2) holds [2,5].
			if (high > low)
			{
				this.low = low;
				this.high = high;
			}
			else
			{
				this.low = high;
				this.high = low;
			}
			onChange = null;
		}

		private RangeI(BinaryReader br)
		{
			int v0 = br.ReadInt32();
			int v1 = br.ReadInt32();
			// Unlike the two-value constructor, this one requires the stream to already hold low
			// <= high; equal values are accepted.
			if (v0 > v1)
			{
				throw new Exception("The input stream is not a RangeI");
			}
			low = v0;
			high = v1;
			onChange = null;
		}

		public RangeI Clone()
		{
			return (new RangeI(this));
		}
		// < summary >
		// true if this object contains a specified value;
		// < /summary >
		public bool Includes(int i)
		{
			if (i > high) return false;
			if (i < low) return false;
			return true;
		}
		public bool Excludes(int i)
		{
			return (Includes(i) == false);
		}
		/// <summary>
		/// True only when r lies wholly inside this range. Excludes below is its negation, so a
		/// partial overlap counts as excluded.
		/// </summary>
		public bool Includes(RangeI r)  //contains(?)
		{
			if (r.high > high) return false;
			if (r.low < low) return false;
			return true;
		}
		public bool Excludes(RangeI r)
		{
			return (Includes(r) == false);
		}
		// < summary >
		// Returns the value limited within the range;
		// < /summary >
		public int Limit(int i)
		{
			if (i > high) return (high);
			if (i < low) return (low);
			return (i);
		}
		public bool Intersects(RangeI r)  //overlap
		{
			// Counts as overlap when an end of r lies inside this range, or when this range lies
			// inside r.
			if (Includes(r.low)) return true;
			if (Includes(r.high)) return true;
			if (r.Includes(this)) return true;
			return false;
		}
		//join()
		public RangeI Union(RangeI r)
		{
			// Touching ranges count as intersecting, so [1,3] with [3,6] gives [1,6]; disjoint
			// ranges throw.
			if (this.Intersects(r))
				return (new RangeI(Math.Min(low, r.low), Math.Max(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		//Intersection
		public RangeI Intersection(RangeI r)
		{
			if (this.Intersects(r))
				return (new RangeI(Math.Max(low, r.low), Math.Min(high, r.high)));
			throw new ArgumentOutOfRangeException("r", "No intersection between these ranges.");
		}
		// < summary >
		// true if this object is identical to the object specified;
		// < /summary >
		public override bool Equals(object obj)
		{
			if (obj is RangeI)
			{
				RangeI r = (RangeI)obj;
				return ((r.low == low) && (r.high == high));
			}
			return false;
		}
		public override int GetHashCode()
		{
			// Product of the two ends, so equal ranges always give equal codes.
			return (low * high);
		}
		public override string ToString()
		{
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
		/// <summary>
		/// Exclusion here means complete separation, unlike the public Excludes(RangeI), which
		/// negates containment.
		/// </summary>
		bool IRange.Excludes(IRange a)
		{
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
			// Bounds are computed in double and cast back to int, which is exact for int ends.
			return new RangeI((int)Math.Max(low, a.Low), (int)Math.Min(high, a.High));
		}

		IRange IRange.Union(IRange a)
		{
			// When the static Range.UseStrictUnion flag is set, disjoint ranges throw; otherwise
			// the gap between them is absorbed into the result.
			if (Range.UseStrictUnion && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeI((int)Math.Min(low, a.Low), (int)Math.Max(high, a.High)));

		}

		IRange IRange.Union(IRange a, bool strict)
		{
			if (strict && (a.Low > high || a.High < low))
				throw new ArgumentOutOfRangeException("a", "No intersection between these ranges.");
			return (new RangeI((int)Math.Min(low, a.Low), (int)Math.Max(high, a.High)));
		}

		#endregion IRange

		private void Change(object sender, EventArgs e)
		{
			try
			{
				// Handler exceptions are caught and dropped, so a setter never fails because of a
				// subscriber; a throwing handler still stops the remaining handlers in the
				// invocation list.
				if (onChange != null)
					onChange(sender, e);
			}
			catch (Exception)
			{
			}
		}
	}
}

namespace Converters
{
	using BrivaVik.Ranges;

	#region RangeIConverter

	internal class RangeIConverter : System.ComponentModel.ExpandableObjectConverter
	{
		/// <summary>
		/// Advertising string conversion lets a property grid edit the value as text.
		/// </summary>
		public override bool CanConvertTo(ITypeDescriptorContext context, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				return (true);
			}
			return (base.CanConvertTo(context, destinationType));
		}
		public override object ConvertTo(ITypeDescriptorContext context, CultureInfo culture, object value, Type destinationType)
		{
			if (destinationType == typeof(string))
			{
				// Only RangeI values are formatted here; anything else falls through to the base
				// converter.
				if (value is RangeI)
					return (value.ToString());
			}
			return (base.ConvertTo(context, culture, value, destinationType));
		}
		public override bool CanConvertFrom(ITypeDescriptorContext context, Type sourceType)
		{
			if (sourceType == typeof(string))
			{
				return (true);
			}
			return (base.CanConvertFrom(context, sourceType));
		}
		public override object ConvertFrom
			(ITypeDescriptorContext context, CultureInfo culture, object value)
		{
			if (value is string)
			{
				// Errors from Parse propagate to the caller, so malformed text throws rather than
				// producing a default range.
				return (RangeI.Parse((string)value));
			}
			return (base.ConvertFrom(context, culture, value));
		}
	}
	#endregion RangeIConverter
}
