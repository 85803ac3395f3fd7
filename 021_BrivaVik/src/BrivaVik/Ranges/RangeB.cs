using System.ComponentModel;
using System;
using System.Linq;
using System.IO;

namespace BrivaVik.Ranges
{
    /// <summary>
    /// The property grid converts this type to and from text through ByteRangeConverter.
    /// </summary>
    [TypeConverterAttribute(typeof(Converters.ByteRangeConverter))]
    public struct RangeB : IRange
    {
        private byte low;
        private byte high;

        /// <summary>
        /// object.Equals boxes both values and reaches the Equals override, which compares the same
        /// two fields. The field checks below therefore only run when that call returns false.
        /// </summary>
        public static bool operator ==(RangeB r0, RangeB r1)
        {
            if (object.Equals(r0, r1)) return true;
            if (r0.low != r1.low) return false;
            if (r0.high != r1.high) return false;
            return true;
        }
        public static bool operator !=(RangeB r0, RangeB r1)
        {
            if (object.Equals(r0, r1)) return false;
            if (r0.low != r1.low) return true;
            if (r0.high != r1.high) return true;
            return false;
        }
        /// <summary> Creates new RangeB shifted by i </summary>
        public static RangeB operator +(RangeB r, byte i) { return new RangeB(r.low + i, r.high + i); }
        /// <summary> Creates new RangeB shifted by i </summary> 
        public static RangeB operator +(byte i, RangeB r) { return new RangeB(r.low + i, r.high + i); }
        /// <summary> Creates new RangeB shifted by i </summary>
        public static RangeB operator -(RangeB r, byte i) { return new RangeB(r.low - i, r.high - i); }
        /// <summary> Creates new RangeB multiplied by i </summary>
        public static RangeB operator *(RangeB r, byte i) { return new RangeB(r.low * i, r.high * i); }
        /// <summary> Creates new RangeB multiplied by i </summary> 
        public static RangeB operator *(byte i, RangeB r) { return new RangeB(r.low * i, r.high * i); }
        /// <summary> Creates new RangeB divided by i </summary>
        public static RangeB operator /(RangeB r, byte i) { return new RangeB(r.low / i, r.high / i); }
        /// <summary> Converts RangeB to RangeD after shifting by d </summary>
        public static RangeD operator +(RangeB r, double d) { return new RangeD(r.low + d, r.high + d); }
        /// <summary> Converts RangeB to RangeD after shifting by d </summary>
        public static RangeD operator +(double d, RangeB r) { return new RangeD(r.low + d, r.high + d); }
        /// <summary> Converts RangeB to RangeD after shifting by d </summary>
        public static RangeD operator -(RangeB r, double d) { return new RangeD(r.low - d, r.high - d); }
        /// <summary> Converts RangeB to RangeD after scaling by d </summary>
        public static RangeD operator *(RangeB r, double d) { return new RangeD(r.low * d, r.high * d); }
        /// <summary> Converts RangeB to RangeD after scaling by d </summary>
        public static RangeD operator *(double d, RangeB r) { return new RangeD(r.low * d, r.high * d); }
        /// <summary> Converts RangeB to RangeD after dividing by d </summary>
        public static RangeD operator /(RangeB r, double d) { return new RangeD(r.low / d, r.high / d); }

        /// <summary>
        /// Each limit is cast to byte on its own, and the byte constructor then puts the pair in
        /// order.
        /// </summary>
        public static explicit operator RangeB(RangeS r) { return new RangeB((byte)r.Low, (byte)r.High); }
        public static explicit operator RangeB(RangeI r) { return new RangeB((byte)r.Low, (byte)r.High); }
        public static explicit operator RangeB(RangeF r) { return new RangeB((byte)r.Low, (byte)r.High); }
        public static explicit operator RangeB(RangeD r) { return new RangeB((byte)r.Low, (byte)r.High); }

        /// <summary>
        /// Expects text of the form "[a:b]" with byte values. The constructor orders the limits, so
        /// "[9:3]" gives [3:9]. An empty or blank string fails at str[0]. byte.Parse throws on
        /// values outside 0..255 or on non-numeric text.
        /// </summary>
        public static RangeB Parse(string str)
        {
            str = str.Trim();
            if (str[0] == '[')
                if (str[str.Length - 1] == ']')
                {
                    string inner = RemoveBrackets(str);
                    string[] strs = inner.Split(new char[] { ':' });
                    if (strs.Length == 2)
                        return new RangeB(byte.Parse(strs[0]), byte.Parse(strs[1]));
                }

            // Reached when a bracket is missing or the inner text does not split into exactly two
            // parts on ':'.
            throw new System.Exception("Unable to parse a " + typeof(RangeI).Name + " from '" + str + "'. Please ensure instance complies with '[double:double]' ");
        }
        public static RangeB Load(System.IO.BinaryReader br)
        {
            return new RangeB(br);
        }
        /// <summary>
        /// Strips the brackets only when both are present. Otherwise the text is returned
        /// unchanged.
        /// </summary>
        private static string RemoveBrackets(string a)
        {
            if (a.Length > 0)
                if (a[0] == '[')
                    if (a[a.Length - 1] == ']')
                        return a.Substring(1, a.Length - 2);
            return a;
        }

        /// <summary>     Rounds values within IRange to nearest byte Range     </summary>
        public static RangeB Round(IRange range)
        {
            // Math.Round rounds halves to even, so 2.5 becomes 2 and 3.5 becomes 4. The int
            // constructor then throws if a rounded limit falls outside 0..255.
            return new RangeB((int)System.Math.Round(range.Low), (int)System.Math.Round(range.High));

        }

        [Browsable(true), Description("Low limit of the range"),]
        public byte Low { get { return low; } }
        [Browsable(true), Description("High limit of the range"),]
        public byte High { get { return high; } }
        [Browsable(true), Description("Length of the range"),]
        public byte Length { get { return (byte)(high - low); } }

        public RangeB(RangeB r)
        {
            low = r.low;
            high = r.high;
        }
        /// <summary>
        /// Each limit is cast without a range check and without reordering, so the result relies on
        /// r.Low &lt;= r.High.
        /// </summary>
        public RangeB(IRange r)
        {
            if (r == null) throw new ArgumentNullException("r");
            low = (byte)r.Low;
            high = (byte)r.High;
        }
        /// <summary>
        /// Equal limits take the else branch, which gives the same result as keeping them as they
        /// are.
        /// </summary>
        public RangeB(byte low, byte high)
        {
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
        }
        /// <summary>
        /// The byte operators +, -, * and / produce int and come here. Results outside 0..255
        /// throw. For example, [200:250] + 10 throws because 260 &gt; 255, and [3:5] - 4 throws
        /// because -1 &lt; 0.
        /// </summary>
        public RangeB(int low, int high)
        {
            // Both limits are checked before any cast, so values outside the byte range never
            // wrap.
            if (low < byte.MinValue || byte.MaxValue < low) throw new ArgumentOutOfRangeException("low");
            if (high < byte.MinValue || byte.MaxValue < high) throw new ArgumentOutOfRangeException("high");
            if (high > low)
            {
                this.low = (byte)low;
                this.high = (byte)high;
            }
            else
            {
                this.low = (byte)high;
                this.high = (byte)low;
            }
        }
        /// <summary>
        /// The binary layout is two bytes, low then high. A reversed pair is rejected rather than
        /// swapped.
        /// </summary>
        private RangeB(System.IO.BinaryReader br)
        {
            byte low = br.ReadByte();
            byte high = br.ReadByte();
            if (low > high) throw new System.Exception("Low limit is greater than High limit !");
            this.low = low; this.high = high;
        }

        /// <summary> Clones Range </summary>
        public RangeB Clone() { return new RangeB(this); }

        /// <summary> True if value is in range </summary>
        public bool Includes(byte value)
        {
            // Both ends are inclusive.
            if (high < value) return false;
            if (value < low) return false;
            return true;
        }

        /// <summary> True if value is not in range </summary>
        public bool Excludes(byte i) { return (Includes(i) == false); }

        /// <summary> True if r lays within range (inclusive) </summary>
        public bool Includes(RangeB r)
        {
            if (r.high > high) return false;
            if (r.low < low) return false;
            return true;
        }

        /// <summary> True if r does not lay within range (inclusive) </summary>
        public bool Excludes(RangeB r) { return (Includes(r) == false); }

        /// <summary> Limits a value to the range </summary>
        public byte Limit(byte i)
        {
            if (i > high) return high;
            if (i < low) return low;
            return i;
        }

        /// <summary>
        /// This covers r overlapping either end of this range and r wholly containing it. Touching
        /// ends count, so [0:5] and [5:9] intersect.
        /// </summary>
        public bool Intersects(RangeB r)
        {
            if (Includes(r.low)) return true;
            if (Includes(r.high)) return true;
            if (r.Includes(this)) return true;
            return false;
        }

        /// <summary>
        /// Union needs overlapping or touching ranges. For example, [0:5] and [3:9] give [0:9].
        /// </summary>
        public RangeB Union(RangeB r)
        {
            if (Intersects(r) == false)
                throw new ArgumentOutOfRangeException("r", "Can only union two ranges that intersect each other");
            return new RangeB(System.Math.Min(low, r.low), System.Math.Max(high, r.high));
        }

        /// <summary>
        /// For example, [0:5] and [3:9] give [3:5]. Ranges that only touch give a zero-length range
        /// such as [5:5].
        /// </summary>
        public RangeB Intersection(RangeB r)
        {
            if (Intersects(r) == false)
                throw new ArgumentOutOfRangeException("r", "Can only find intersection of two ranges that interset each other");
            return new RangeB(System.Math.Max(low, r.low), System.Math.Min(high, r.high));
        }

        public override bool Equals(object obj)
        {
            if (obj is RangeB)
            {
                RangeB r = (RangeB)obj;
                if (r.low != low) return false;
                if (r.high != high) return false;
                return true;
            }
            return false;
        }
        /// <summary>
        /// Equal ranges always hash the same. Any range with a low limit of 0 hashes to 0.
        /// </summary>
        public override int GetHashCode() { return (int)low * (int)high; }
        public override string ToString() { return "[" + low.ToString() + ":" + high.ToString() + "]"; }
        /// <summary>
        /// The format applies to each limit separately.
        /// </summary>
        public string ToString(string format) { return "[" + low.ToString(format) + ":" + high.ToString(format) + "]"; }

        /// <summary> Low limit of the range </summary>
        double IRange.Low { get { return (double)low; } }

        /// <summary> High limit of the range </summary>
        double IRange.High { get { return (double)high; } }

        /// <summary> Length of the range </summary>
        double IRange.Length { get { return (double)Length; } }

        /// <summary> Clones RangeB as a seperate object </summary>
        IRange IRange.Clone() { return new RangeB(this); }

        /// <summary> True if a is in range </summary>
        bool IRange.Includes(double a)
        {
            if (a < low) return false;
            if (a > high) return false;
            return true;
        }

        /// <summary> True if r lies within range </summary>
        bool IRange.Includes(IRange a)
        {
            if (a.Low < low) return false;
            if (a.Low > high) return false;
            if (a.High < low) return false;
            if (a.High > high) return false;
            return true;
        }

        /// <summary> True if a is not in range </summary>
        bool IRange.Excludes(double a)
        {
            if (a < low) return true;
            if (a > high) return true;
            return false;
        }

        /// <summary> True if r is fully excluded from range </summary>
        bool IRange.Excludes(IRange a)
        {
            // True only when the ranges are disjoint. A partial overlap is neither included nor
            // excluded.
            if (a.Low > high) return true;
            if (a.High < low) return true;
            return false;
        }

        /// <summary> Limits a value to the range </summary>
        double IRange.Limit(double a)
        {
            if (a > high) return high;
            if (a < low) return low;
            return a;
        }

        bool IRange.Intersects(IRange a)
        {
            // Touching ends count as intersecting.
            if (a.Low > high) return false;
            if (a.High < low) return false;
            return true;
        }

        IRange IRange.Intersection(IRange a)
        {
            if (a.Low > high) throw new ArgumentOutOfRangeException("r", "Lower limit of argument range is higher than this.high");
            if (a.High < low) throw new ArgumentOutOfRangeException("r", "Higher limit of argument range is lower than this.low");
            // The byte cast drops fractions. For example, [2.7:9.9] inside [0:255] gives [2:9].
            return new RangeB((byte)System.Math.Max((double)low, a.Low), (byte)System.Math.Min((double)high, a.High));
        }

        IRange IRange.Union(IRange a)
        {
            // This is a global switch. When it is off, disjoint ranges give a span that covers
            // both ranges and the gap between them, so [0:2] and [8:9] give [0:9].
            if (Range.UseStrictUnion)
            {
                if (a.Low > high) throw new ArgumentOutOfRangeException("r", "Lower limit of argument range is higher than this.high");
                if (a.High < low) throw new ArgumentOutOfRangeException("r", "Higher limit of argument range is lower than this.low");
            }
            return new RangeB(checked((byte)System.Math.Min((double)low, a.Low)), checked((byte)System.Math.Max((double)high, a.High)));
        }
        /// <summary>
        /// Same as Union(IRange), except strictness comes from the argument instead of
        /// Range.UseStrictUnion.
        /// </summary>
        IRange IRange.Union(IRange a, bool useStrictUnion)
        {
            if (useStrictUnion)
            {
                if (a.Low > high) throw new ArgumentOutOfRangeException("r", "Lower limit of argument range is higher than this.high");
                if (a.High < low) throw new ArgumentOutOfRangeException("r", "Higher limit of argument range is lower than this.low");
            }
            return new RangeB(checked((byte)System.Math.Min((double)low, a.Low)), checked((byte)System.Math.Max((double)high, a.High)));
        }
    }
}
