using System;

namespace BrivaVik.Ranges {
   /// <summary>
   /// An unsigned short, or unsigned 16-bit range.
   /// </summary>
   public struct RangeUS : IRange {
      /// <summary>
      /// The two-value constructor keeps Low at or below High, but the Low, High and Length setters
      /// assign freely and can break that order.
      /// </summary>
      ushort _low, _high;

      /// <summary> Checks whether the two ranges are equal. </summary>
      public static bool operator ==(RangeUS r0, RangeUS r1) {
         // object.Equals boxes both values and calls the Equals override, so when it returns true
         // the field checks below are skipped.
         if (object.Equals(r0, r1)) return true;
         // Reached only when Equals was false, which already compared both fields, so these checks
         // return false as well.
         if (r0._low != r1._low) return false;
         if (r0._high != r1._high) return false;
         return true;
      }
      /// <summary> Checks whether the two ranges are not equal. </summary>
      public static bool operator !=(RangeUS r0, RangeUS r1) {
         if (object.Equals(r0, r1)) return false;
         if (r0._low != r1._low) return true;
         if (r0._high != r1._high) return true;
         return false;
      }
      /// <summary> Adds the double to each (Low and (High down-cast to double in conversion. </summary>
      public static RangeD operator +(RangeUS r, double d) { return new RangeD(r._low + d, r._high + d); }
      /// <summary> Adds the double to each (Low and (High down-cast to double in conversion. </summary>
      public static RangeD operator +(double d, RangeUS r) { return r + d; } // Same as above.
      /// <summary> Subtracts the double from each, Low and High down-cast to double in conversion. </summary>
      public static RangeD operator -(RangeUS r, double d) { return new RangeD(r._low - d, r._high - d); }
      /// <summary> Multiplies both Low and High, down-cast to double in conversion. </summary>
      public static RangeD operator *(RangeUS r, double d) { return new RangeD(r._low * d, r._high * d); }
      /// <summary> Multiplies both Low and High, down-cast to double in conversion. </summary>
      public static RangeD operator *(double d, RangeUS r) { return r * d; } // Same as above.
      /// <summary> Divides both Low and High, down-cast to double in conversion. </summary>
      public static RangeD operator /(RangeUS r, double d) { return new RangeD(r._low / d, r._high / d); }

      /// <summary> Down-cast from both Low and High.</summary>
      public static explicit operator RangeUS(RangeS r) { return new RangeUS((ushort)r.Low, (ushort)r.High); }
      /// <summary> Down-cast from both Low and High.</summary>
      public static explicit operator RangeUS(RangeI r) { return new RangeUS((ushort)r.Low, (ushort)r.High); }
      /// <summary> Down-cast from both Low and High.</summary>
      public static explicit operator RangeUS(RangeF r) { return new RangeUS((ushort)r.Low, (ushort)r.High); }
      /// <summary> Down-cast from both Low and High.</summary>
      public static explicit operator RangeUS(RangeD r) { return new RangeUS((ushort)r.Low, (ushort)r.High); }

      /// <summary> Converts the value of the string contained wihtin the brackets to a RangeUS. The values in the string are parsed as ushort, then the range is swapped if high < low. </summary>
      public static RangeUS Parse(string str) {
         // Trim throws on a null string, and an empty or all-blank string makes str[0] throw an
         // index error instead of reaching the format exception.
         str = str.Trim();
         if (str[0] == '[')
            if (str[str.Length - 1] == ']') {
               string inner = _removeBrackets(str);
               // The split is on commas only, so "[1,2,3]" gives three parts and falls through to
               // the exception. ushort.Parse uses the current culture and throws on negatives,
               // decimals or values above 65535.
               string[] split = inner.Split(',');
               if (split.Length == 2)
                  return new RangeUS(ushort.Parse(split[0]), ushort.Parse(split[1]));
            }
         throw new System.Exception("Input string '" + str + "' is not properly formatted range. Example: \"[1.234,5678.9]\".");
      }

      /// <summary>
      /// Brackets are stripped only when both ends match and the string has at least two
      /// characters. "[]" becomes an empty string, and "[" is returned unchanged.
      /// </summary>
      static string _removeBrackets(string a) {
         if (a.Length > 1)
            if (a[0] == '[')
               if (a[a.Length - 1] == ']')
                  return a.Substring(1, a.Length - 2);
         return a;
      }

      /// <summary> Rounds the limits of the range to ushort values. </summary>
      public static RangeUS Round(IRange range) {
         // Math.Round uses banker's rounding by default, so 2.5 becomes 2 and 3.5 becomes 4.
         // Values outside 0..65535 are not checked before the cast.
         return new RangeUS((ushort)Math.Round(range.Low), (ushort)Math.Round(range.High));
      }

      /// <summary> Lower numeric limit. </summary>
      public ushort Low { get { return _low; } set { _low = value; } }
      /// <summary> Upper numeric limit. </summary>
      public ushort High { get { return _high; } set { _high = value; } }
      /// <summary> The numeric difference between the upper and lower limits. </summary>
      public ushort Length { get { return (ushort)(_high - _low); } set { _high = (ushort)(_low + value); } }

      /// <summary> Copy constructor. </summary>
      public RangeUS(RangeUS r) {
         _low = r._low;
         _high = r._high;
      }
      /// <summary> Constructor from a low and a high. </summary>
      public RangeUS(ushort low, ushort high) {
         // Equal limits take the else branch, which gives the same result. Unordered input is
         // swapped, so (9,3) becomes [3,9].
         if (high > low) {
            _low = low;
            _high = high;
         } else {
            _low = high;
            _high = low;
         }
      }
      /// <summary> Making a copy of the range. </summary>
      public RangeUS Clone() {
         return new RangeUS(this);
      }

      /// <summary> Checks if a number is within the range. </summary>
      public bool Includes(ushort i) {
         if (_high < i) return false;
         if (i < _low) return false;
         return true;
      }
      /// <summary> Checks if a number is outside of the range. </summary>
      public bool Excludes(ushort i) { return Includes(i) == false; }
      /// <summary> Checks if another range is wholy within the range. </summary>
      public bool Includes(RangeUS r) {
         if (r.High > High) return false;
         if (r.Low < Low) return false;
         return true;
      }
      /// <summary> Checks if another range is not wholy within the range. </summary>
      public bool Excludes(RangeUS r) { return Includes(r) == false; }
      /// <summary> Limits a number to within the range. </summary>
      public ushort Limit(ushort i) {
         if (i > _high) return _high;
         if (i < _low) return _low;
         return i;
      }
      /// <summary> Determines if two ranges have any intersection. </summary>
      public bool Intersects(RangeUS r) {
         // The endpoint checks catch partial overlap or containment of r. The third check catches
         // r enclosing this range, e.g. this [5,6] inside r [0,10].
         if (Includes(r._low)) return true;
         if (Includes(r._high)) return true;
         if (r.Includes(this)) return true;
         return false;
      }
      /// <summary> Counter intuitively, union actually creates the union of two ranges, when they overlap. </summary>
      public RangeUS Union(RangeUS r) {
         // Ranges that only touch count as intersecting, since the bounds are inclusive: [0,5] and
         // [5,9] union to [0,9].
         if (Intersects(r))
            return new RangeUS(Math.Min(_low, r._low), Math.Max(_high, r._high));
         throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
      }
      /// <summary> Returns the intersection of two ranges, when they intersect. </summary>
      public RangeUS Intersection(RangeUS r) {
         if (Intersects(r))
            return new RangeUS(Math.Max(_low, r._low), Math.Min(_high, r._high));
         throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
      }
      /// <summary> True if both the Low and the High match. </summary>	
      public override bool Equals(object obj) {
         if (obj is RangeUS) {
            RangeUS r = (RangeUS)obj;
            if (r._low == _low) return r._high == _high;
            return false;
         }
         return false;
      }
      /// <summary>
      /// The hash is the product of the limits, so [2,6] and [3,4] collide and every range with Low
      /// 0 hashes to 0. Equal ranges still get equal hashes.
      /// </summary>
      public override int GetHashCode() { return _low * _high; }
      /// <summary> Formatted as: [Low,High] </summary>
      public override string ToString() { return "[" + _low.ToString() + "," + _high.ToString() + "]"; }
      /// <summary> Formatted as: [Low,High] </summary>
      ///<param name="format">Conforming to convention for ToString on the numbers: Low and High.</param>
      public string ToString(string format) { return "[" + _low.ToString(format) + "," + _high.ToString(format) + "]"; }

      double IRange.Low { get { return _low; } }
      double IRange.High { get { return _high; } }
      double IRange.Length { get { return Length; } }
      IRange IRange.Clone() { return new RangeUS(this); }
      bool IRange.Includes(double a) {
         if (a < _low) return false;
         if (a > _high) return false;
         return true;
      }
      /// <summary>
      /// Both ends of the other range must lie inside, inclusive of the limits.
      /// </summary>
      bool IRange.Includes(IRange a) {
         if (a.Low < _low) return false;
         if (a.Low > _high) return false;
         if (a.High < _low) return false;
         if (a.High > _high) return false;
         return true;
      }
      bool IRange.Excludes(double a) {
         if (a < _low) return true;
         if (a > _high) return true;
         return false;
      }
      /// <summary>
      /// This is true only when the ranges are fully disjoint, so it is not the inverse of
      /// Includes(IRange). A partial overlap is neither included nor excluded.
      /// </summary>
      bool IRange.Excludes(IRange a) {
         if (a.Low > _high) return true;
         if (a.High < _low) return true;
         return false;
      }
      double IRange.Limit(double a) {
         if (a > _high) return _high;
         if (a < _low) return _low;
         return a;
      }
      bool IRange.Intersects(IRange a) {
         if (a.Low > _high) return false;
         if (a.High < _low) return false;
         return true;
      }
      /// <summary>
      /// Bounds are compared as doubles, and the clipped result is cast back to ushort.
      /// </summary>
      IRange IRange.Intersection(IRange a) {
         if (a.Low <= _high)
            if (a.High >= _low)
               return new RangeUS((ushort)Math.Max(_low, a.Low), (ushort)Math.Min(_high, a.High));
         throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
      }
      IRange IRange.Union(IRange a) {
         // With Range.UseStrictUnion off, disjoint ranges union across the gap: [0,2] and [8,9]
         // give [0,9].
         if (Range.UseStrictUnion) if (a.Low > _high) throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
         if (Range.UseStrictUnion) if (a.High < _low) throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
         return new RangeUS((ushort)Math.Min(_low, a.Low), (ushort)Math.Max(_high, a.High));
      }
      IRange IRange.Union(IRange a, bool b) {
         // The argument b takes the place of the global UseStrictUnion flag for this call only.
         if (b) if (a.Low > _high) throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
         if (b) if (a.High < _low) throw new ArgumentOutOfRangeException("Second range does not intersect this range.", "Second Range");
         return new RangeUS((ushort)Math.Min(_low, a.Low), (ushort)Math.Max(_high, a.High));
      }
   }
}
