using System;
using System.Collections.Generic;
using System.Xml.Serialization;

namespace BrivaVik.Units {
   /// <summary> The unit describing a base 2 mathematical value, of minor use. </summary>
   public class BinaryUnit : Unit {
      #region Enums
      /// <summary> Indication of selection to use a suffix code or name as the format for the unit. </summary>
      public enum PrefixTypes {
         Short, Long
      }
      #endregion
      #region Static
		/// <summary> Describes the default manner in which the Scale is be displayed. </summary>
		public static BinaryUnit.PrefixTypes DefaultSuffixType;

      /// <summary> Multiplies the numeric values of the two units, returning a new unit derived as a product of the inputs. </summary>
      public static BinaryUnit operator *(BinaryUnit u0, BinaryUnit u1) {
         if (u0 == null) throw new ArgumentException("The first argument in SicUnit multiplication is null.");
         if (u1 == null) throw new ArgumentException("The second argument in SicUnit multiplication is null.");
         return new BinaryUnit((ulong)(u0._value * u1._value));
      }
      /// <summary> Divide the numeric values of the two units to give a dimensionless division of the values. </summary>
      public static BinaryUnit operator /(BinaryUnit u0, BinaryUnit u1) {
                        if (u0 == null) throw new ArgumentException("The first argument in SicUnit multiplication is null.");
         if (u1 == null) throw new ArgumentException("The second argument in SicUnit multiplication is null.");
         return new BinaryUnit((ulong)(u0._value / u1._value));
      }
      /// <summary> Creates a value with an inferred binary scaling. </summary>
      public static explicit operator BinaryUnit(ulong d) {
         return new BinaryUnit(d);
      }
		/// <summary> Creates a value with an inferred binary scaling. </summary>
		public static explicit operator BinaryUnit(double d) {
			// The cast to ulong truncates the fraction, so 1.9 becomes 1.
			return new BinaryUnit((ulong)d);
		}
      /// <summary> Gives the highest possible scaling value. </summary>
      public static BinaryPrefix GetPrefix(double value) { return GetPrefix((ulong)value); }
      /// <summary> Gives the highest possible scaling value. </summary>
      public static BinaryPrefix GetPrefix(ulong value) {
         // Zero is divisible by every scale, so it is handled before the search.
         if (value == 0) return BinaryPrefix.NoPrefix;
         // The search runs from the largest scale down, so 3145728 (3 x 2^20) matches Mega rather
         // than Kilo. Index 0 is never tested, so a value that is not a multiple of 1024, such as
         // 1000, returns null instead of NoPrefix.
         for (int i = BinaryPrefix.Prefixes.Length - 1; i > 0; i--) {
            if (value % BinaryPrefix.Prefixes[i].Scale == 0)
               return BinaryPrefix.Prefixes[i];
         }
         return null;
      }
      #endregion

      protected override UnitBase UnitBase { get { return StaticUnits.BinaryUnit; } }

      /// <summary> The suffix scaling associated with the intergal value. </summary>
      public virtual BinaryPrefix Prefix { get { return GetPrefix(_value); } }

      /// <summary> Indication of selection to use a suffix code or name as the format for the unit. </summary>
      protected BinaryUnit.PrefixTypes _prefixType = DefaultSuffixType;

      /// <summary> Constructor. </summary>
      public BinaryUnit() { }
      /// <summary> Copy constructor. </summary>
      public BinaryUnit(BinaryUnit u) { _value = u._value; }
      /// <summary> Cosntructor from an integral value. </summary>
      public BinaryUnit(ulong value) { _value = value; }
      /// <summary> Constructor from a fornat selection. </summary>
      public BinaryUnit(BinaryUnit.PrefixTypes st) { _prefixType = st; }
      /// <summary> Construct from a value and a format selection. </summary>
      public BinaryUnit(BinaryUnit.PrefixTypes st, ulong f) { _prefixType = st; _value = f; }
      /// <summary> Copy constructor. </summary>
      public BinaryUnit Clone() { return (BinaryUnit)clone(); }
      /// <summary> Copy constructor. </summary>
      protected override object clone() { return new BinaryUnit(this); }
   }

   /// <summary> Describes a base 2 value, Bytes for example. </summary>
   public class BinaryPrefix {
      #region Statics
      /// <summary> Static version of the 'zero' prefix. </summary>
      public static readonly BinaryPrefix NoPrefix;
      /// <summary> Static version of the 'kilo' or '2^10' prefix. </summary>
      public static readonly BinaryPrefix Kilo;
      /// <summary> Static version of the 'mega' or '2^20' prefix. </summary>
      public static readonly BinaryPrefix Mega;
      /// <summary> Static version of the 'giga' or '2^30' prefix. </summary>
      public static readonly BinaryPrefix Giga;
      /// <summary> Static version of the 'tera' or '2^40' prefix. </summary>
      public static readonly BinaryPrefix Tera;
      /// <summary> Static version of the 'peta' or '2^50' prefix. </summary>
      public static readonly BinaryPrefix Peta;
      /// <summary> Static version of the 'exa' or '2^60' prefix. </summary>
      public static readonly BinaryPrefix Exa;
      /// <summary> List of all of the static BinaryPrefixes. </summary>
      public static readonly BinaryPrefix[] Prefixes;

      /// <summary> Indicator if the uppercase version of the character is the first character of one of the BinaryPrefix codes. </summary>
      public static bool IsPrefix(char ch) {
         // Only the first letter of each short code is compared, case-insensitively. Index 0 is
         // skipped because NoPrefix has empty codes.
         ch = ch.ToString().ToUpper()[0];
         for (int i = 1; i < Prefixes.Length; i++) {
            if (Prefixes[i].ShortPrefix.Length > 0)
               if (Prefixes[i].ShortPrefix.ToUpper()[0] == ch)
                  return true;
         }
         return false;
      }
      /// <summary> Indicator if the full prefix is one of the prefixes in the system. </summary>
      public static bool IsPrefix(string str) {
         // This is a whole-string, case-insensitive match against either the short or the long
         // code, so "k", "K" and "KILO" all match.
         str = str.ToUpper();
         for (int i = 1; i < Prefixes.Length; i++) {
            if (Prefixes[i].ShortPrefix.ToUpper() == str) return true;
            if (Prefixes[i].LongPrefix.ToUpper() == str) return true;
         }
         return false;
      }
      /// <summary> Return the BinaryPrefix assoiciated with the character, or null if it is not found. </summary>
      public static BinaryPrefix GetPrefix(char ch) {
         ch = ch.ToString().ToUpper()[0];
         for (int i = 1; i < Prefixes.Length; i++) {
            if (Prefixes[i].ShortPrefix.Length > 0)
               if (Prefixes[i].ShortPrefix.ToUpper()[0] == ch)
                  return Prefixes[i];
         }
         return null;
      }
      /// <summary> Return the BinaryPrefix assoiciated with the string, or null if it is not found. </summary>
      public static BinaryPrefix GetPrefix(string str) {
         str = str.ToUpper();
         for (int i = 1; i < Prefixes.Length; i++) {
            if (Prefixes[i].ShortPrefix.ToUpper() == str) return Prefixes[i];
            if (Prefixes[i].LongPrefix.ToUpper() == str) return Prefixes[i];
         }
         return null;
      }
      #endregion

      /// <summary> The short text representation of the prefix. Used in combination with the base to form a string similar to "kB". </summary>
      public readonly string ShortPrefix;
      /// <summary> The long text representation of the prefix. Used in combination with the base to form a string similar to "kilobyte". </summary>
      public readonly string LongPrefix;
      /// <summary> The numerical value associated with this prefix. </summary>
      public readonly ulong Scale;

      /// <summary> On a base unit, the full prefix, short code and long code. </summary>
      public BinaryPrefix(string shortSuffix, string longSuffix, ulong scale) {
         ShortPrefix = shortSuffix;
         LongPrefix = longSuffix;
         Scale = scale;
      }
      static BinaryPrefix() {
         NoPrefix = new BinaryPrefix("", "", 1);
         // 2 << 9 is 1024, i.e. 2^10. Each following prefix shifts 10 bits further.
         Kilo = new BinaryPrefix("k", "kilo", 2 << 9);
         Mega = new BinaryPrefix("M", "Mega", 2 << 19);
         Giga = new BinaryPrefix("G", "Giga", 2 << 29);
         // The ulong cast is required here: an int shift count is masked to 5 bits, so an int 2 <<
         // 39 would give 256.
         Tera = new BinaryPrefix("T", "Tera", (ulong)2 << 39);
         Peta = new BinaryPrefix("P", "Peta", (ulong)2 << 49);
         Exa = new BinaryPrefix("E", "Exa", (ulong)2 << 59);
         // Order matters. Index 0 must be NoPrefix, because the searches skip it or use it as the
         // fallback, and ascending scale lets the top-down loops pick the largest prefix.
         Prefixes = new BinaryPrefix[] { NoPrefix, Kilo, Mega, Giga, Tera, Peta, Exa };
      }
   }

   /// <summary> Describes the base 2 value, byte. </summary>
   [Serializable]
   public class BinaryUnitBase : UnitBase {
      private BinaryUnit _nativeUnit;
      #region Static
      /// <summary> Multiplies the two unit base sclaes together and returns the base UnitBase then_multiplied. </summary>
      public static UnitBase operator *(BinaryUnitBase u0, BinaryUnitBase u1) { return u0.Multiply(u1); }
      /// <summary> Divides the two unit base sclaes together and returns the base UnitBase then_multiplied. </summary>
      public static UnitBase operator /(BinaryUnitBase u0, BinaryUnitBase u1) { return u0.Divide(u1); }
      #endregion
      public BinaryUnitBase() : base((char)0x00, null, null, null) { _nativeUnit = null; }
      /// <summary> Constructor. </summary>
      public BinaryUnitBase(BinaryUnit unit, char saveID,
         string quantity, string symbol, string nameSingular, string name) :
         base(saveID, quantity, symbol, nameSingular, name) {
         _nativeUnit = unit;
      }
      /// <summary> Constructor with NameSingular set to null. </summary>
      public BinaryUnitBase(BinaryUnit unit, char saveID,
         string quantity, string symbol, string name) :
         base(saveID, quantity, symbol, name) {
         _nativeUnit = unit;
      }

      /// <summary> Constructor. </summary>
      protected BinaryUnitBase(char saveID, string quantity,
         string symbol, string nameSingular, string name) :
         base(saveID, quantity, symbol, nameSingular, name) { }
      /// <summary> Constructor with NameSingular set to null. </summary>
      protected BinaryUnitBase(char saveID, string quantity,
         string symbol, string name) :
         base(saveID, quantity, symbol, name) { }

      /// <summary> Makes a BinaryUnit with a value of zero. </summary>
      public override Unit Create() { return new BinaryUnit(); }
      /// <summary> Makes a BinaryUnit of the specified scale. </summary>
      public Unit Create(ulong value) { return new BinaryUnit(value); }

      /// <summary> Attempts to parse the input into an intergal value. Inspects the suffix to check for conformity to one of the prefixes. If no conformity is found, then it tries to parse the value asa ubyte (no scale). </summary>
      protected static ulong parse(string str) {
         ulong i;
         // A plain integer is accepted first, so "1024" is never read as a suffix.
         if (ulong.TryParse(str, out i))
            return i; // No suffix, assumed to already be the proper base.
         str = str.Trim();
         // Short codes match case-insensitively: "4k" gives 4096, and "k" alone gives 1 x 1024. A
         // trailing unit symbol such as "4kB" matches no prefix and reaches the exception.
         for (int j = 1; j < BinaryPrefix.Prefixes.Length; j++) {
            if (str.ToUpper().EndsWith(BinaryPrefix.Prefixes[j].ShortPrefix.ToUpper())) {
               ulong va = 1;
               if (str.Length > BinaryPrefix.Prefixes[j].ShortPrefix.Length)
                  va = ulong.Parse(str.Substring(0, str.Length - BinaryPrefix.Prefixes[j].ShortPrefix.Length));
               return va * BinaryPrefix.Prefixes[j].Scale;
            }
         }
         for (int j = 1; j < BinaryPrefix.Prefixes.Length; j++) {
            if (str.ToUpper().EndsWith(BinaryPrefix.Prefixes[j].ShortPrefix[0].ToString().ToUpper())) {
               ulong va = 1;
               if (str.Length > 1)
                  va = ulong.Parse(str.Substring(0, str.Length - 1));
               return va * BinaryPrefix.Prefixes[j].Scale;
            }
         }
         // Long names are tried last, e.g. "2mega" gives 2 x 2^20.
         for (int j = 1; j < BinaryPrefix.Prefixes.Length; j++) {
            if (str.ToUpper().EndsWith(BinaryPrefix.Prefixes[j].LongPrefix.ToUpper())) {
               ulong va = 1;
               if (str.Length > BinaryPrefix.Prefixes[j].LongPrefix.Length)
                  va = ulong.Parse(str.Substring(0, str.Length - BinaryPrefix.Prefixes[j].LongPrefix.Length));
               return va * BinaryPrefix.Prefixes[j].Scale;
            }
         }
         throw new ArgumentException("The input string does not appear to have the proper format.");
      }

      /// <summary> Associates the value with a string representation with the default style. </summary>
      override public String ToString(double value) { return ToString((ulong)value); }
      /// <summary> Associates the value with a string representation with the default style. </summary>
      override public String ToString(double value, String format) { return ToString((ulong)value, format); }
      /// <summary> Associates the value with a string representation with the default style. </summary>
      public String ToString(ulong value) { return ToString(value, BinaryUnit.PrefixTypes.Short); }
      /// <summary> Associates the value with a string representation with the default style, specified by format. </summary>
      public String ToString(ulong value, string format) { return ToString(value, format, BinaryUnit.PrefixTypes.Short); }
      /// <summary> Associates the value with a string representation by the specified style format. </summary>
      public String ToString(ulong value, BinaryUnit.PrefixTypes _prefixType) {
         // Zero is printed with no prefix, as "0" followed by the symbol or the name.
         if (value == 0) {
            if (_prefixType == BinaryUnit.PrefixTypes.Short)
               return "0" + this.Symbol;
            else if (_prefixType == BinaryUnit.PrefixTypes.Long)
               return "0" + this.Name;
         } else {
            // With the Long style, exactly 1 uses NameSingular when it is set, with no space, e.g.
            // "1Byte".
            if (((long)value) == 1 && _prefixType == BinaryUnit.PrefixTypes.Long)
               if (this.NameSingular != null) return "1" + this.NameSingular;
            // The largest prefix that divides the value exactly is used: 2048 gives "2kB". A value
            // with no exact prefix, such as 1500, falls to index 0 and gives "1500B".
            for (int i = BinaryPrefix.Prefixes.Length - 1; i >= 0; i--) {
               if (i == 0 || value % BinaryPrefix.Prefixes[i].Scale == 0) {
                  BinaryPrefix p = BinaryPrefix.Prefixes[i];
                  ulong v = value / p.Scale;
                  string ret = null;
                  ret = v.ToString();
                  if (_prefixType == BinaryUnit.PrefixTypes.Short)
                     return ret + p.ShortPrefix + this.Symbol;
                  else if (_prefixType == BinaryUnit.PrefixTypes.Long)
                     return ret + p.LongPrefix + this.Name;
                  else
                     throw new ArgumentOutOfRangeException("PrefixType is not properly defined.");
               }
            }
         }
         throw new ArgumentOutOfRangeException();
      }
      /// <summary> Associates the value with a string representation by the specified style format, using standard format. </summary>
      public String ToString(ulong value, string format, BinaryUnit.PrefixTypes _prefixType) {
         if (value == 0) {
            if (_prefixType == BinaryUnit.PrefixTypes.Short)
               return value.ToString(format) + this.Symbol;
            else if (_prefixType == BinaryUnit.PrefixTypes.Long)
               return value.ToString(format) + this.Name;
            else
               throw new ArgumentOutOfRangeException("PrefixType is not properly defined.");
         }
         // This uses the same largest-exact-prefix rule as above. Only the quotient is formatted,
         // so format applies to 2, not 2048.
         for (int i = BinaryPrefix.Prefixes.Length - 1; i >= 0; i--) {
            if (i == 0 || value % BinaryPrefix.Prefixes[i].Scale == 0) {
               BinaryPrefix p = BinaryPrefix.Prefixes[i];
               if (_prefixType == BinaryUnit.PrefixTypes.Short)
                  return (value / p.Scale).ToString(format) + p.ShortPrefix + this.Symbol;
               else if (_prefixType == BinaryUnit.PrefixTypes.Long)
                  return (value / p.Scale).ToString(format) + p.LongPrefix + this.Name;
               else
                  throw new ArgumentOutOfRangeException("PrefixType is not properly defined.");
            }
         }
         throw new ArgumentOutOfRangeException();
      }
      /// <summary> Basic multiplication, gives the binary unit. </summary>
      protected override UnitBase Multiply(UnitBase ub) {
         // The result is always the binary unit, whatever ub is.
         return StaticUnits.BinaryUnit;
      }
      /// <summary> Basic division, gives the binary unit. </summary>
      protected override UnitBase Divide(UnitBase ub) {
         return StaticUnits.BinaryUnit;
      }
   }

   /// <summary> A simple class that extends the abstract SIDerivedUnit into a derived unit to describe the value in bytes (8bits). </summary>
   public class Bytes : SIDerivedUnit {
      #region Unary operators.
      /// <summary> An inverse of the current value. </summary>
      public static Bytes operator -(Bytes f) {
         return new Bytes(-f.Value);
      }
      #endregion
      #region Binary operators.
      /// <summary> Sums two Bytes.</summary>
      public static Bytes operator +(Bytes f0, Bytes f1) {
         return new Bytes(f0.Value + f1.Value);
      }
      /// <summary> The difference between the two. </summary>
      public static Bytes operator -(Bytes f0, Bytes f1) {
         return new Bytes(f0.Value - f1.Value);
      }
      /// <summary> Creates a the class from a double. </summary>
      public static explicit operator Bytes(double d) {
         return new Bytes(d);
      }
      /// <summary> Creates a double from the class. </summary>
      public static implicit operator double(Bytes f) {
         return f.Value;
      }
      #endregion

      protected override UnitBase UnitBase { get { return StaticUnits.Byte; } }
      public Bytes() : base() { }
      public Bytes(double value) : base(value) { }
      /// <summary> Copy constructor. </summary>
      public Bytes Clone() { return (Bytes)clone(); }
      /// <summary> Copy constructor. </summary>
      protected override object clone() { return new Bytes((double)this); }
   }

   /// <summary> Describes the binary unit (non-SI based) unit associated with a Bytes. </summary>
   [Serializable]
	class BytesBase : BinaryUnitBase {
      /// <summary>
      /// This sets save ID '9', quantity "Bytes", symbol "B", singular "Byte" and plural "Bytes".
      /// </summary>
      public BytesBase() : base('9', "Bytes", "B", "Byte", "Bytes") { }
		public override Unit Create() { return new Bytes(); }
		public override Unit Create(double a) { return new Bytes(a); }
	}
}
