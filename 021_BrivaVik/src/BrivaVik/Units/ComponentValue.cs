/*
 * Defines a dimensionless component value and its unit description, used to turn compact text such
 * as 4k7 into numbers and numbers back into prefixed text. ComponentValue stores a double and
 * multiplies or divides raw values. ComponentValueBase creates instances, parses strings through
 * Parse or TryParse, and formats through ToString overloads that pick an SIPrefix from the value's
 * base-10 exponent. Multiplying or dividing its unit by any other unit gives the plain SIUnit.
 */
using System;

namespace BrivaVik.Units
{
	public class ComponentValue : Unit
	{
		protected char type;

		/// <summary>
		/// Only the raw values are combined, each time into a fresh ComponentValue.
		/// </summary>
		public static ComponentValue operator *(ComponentValue u0, ComponentValue u1)
		{
			return new ComponentValue(u0.Value * u1.Value);
		}

		public static ComponentValue operator /(ComponentValue u0, ComponentValue u1)
		{
			return new ComponentValue(u0.Value / u1.Value);
		}

		public static explicit operator ComponentValue(double d)
		{
			return new ComponentValue(d);
		}

		protected override UnitBase UnitBase
		{
			get
			{
				return StaticUnits.ComponentValue;
			}
		}

		public ComponentValue()
			: base()
		{
		}

		public ComponentValue(ComponentValue u)
			: base()
		{
			this._value = u._value;
		}

		public ComponentValue(double value)
			: base()
		{
			this._value = value;
		}

		public object Clone()
		{
			return new ComponentValue(this);
		}

	}

	[Serializable]
	public class ComponentValueBase : UnitBase
	{

		public ComponentValueBase()
			: base('R', "", "", "Current<sup>2</sup>*Time<sup>3</sup>/(Length<sup>2</sup>*Mass)")
		{
		}

		public override Unit Create()
		{
			return new ComponentValue();
		}

		public override Unit Create(double value)
		{
			return new ComponentValue(value);
		}

		/// <summary>
		/// Reads the leading digits as the integer part, treats the next character as a prefix or
		/// separator, and reads every digit after it as a fraction digit. For 4k7, val becomes 4, k
		/// sets multiplicator to that prefix's InvScale, and 7 makes val 47 with exp 1, so the
		/// result is 47 / (InvScale × 10). A letter that is not a prefix, or any other single
		/// character such as '.', is a plain separator, so 4R7 and 4.7 both give 4.7.
		/// </summary>
		public override Unit Parse(string str)
		{
			char[] strs = str.ToCharArray();
			int i = 0;
			double val = 0.0f;
			for(; i < strs.Length; i++) {
				if(!char.IsDigit(strs[i])) {
					break;
				}
				val *= 10.0f;
				val += strs[i] - '0';
			}
			double multiplicator = 1.0;
			if(i < strs.Length && SIPrefix.IsPrefix(strs[i])) {
				multiplicator = SIPrefix.GetPrefix(strs[i]).InvScale;
			} else if(i < strs.Length && char.IsLetter(strs[i])) {
				switch(strs[i]) {
					default:
						multiplicator = 1.0f;
						break;
				}
			}

			// The separator position is skipped in every case; when the string was all digits this
			// just moves i past the end.
			i++;
			int exp = 0;
			for(; i < strs.Length; i++) {
				if(char.IsDigit(strs[i])) {
					val *= 10.0f;
					val += strs[i] - '0';
					exp++;
				} else {
                    // Any non-digit after the separator rejects the whole string.
                    throw new System.ArgumentException("Character (" + i + ") of " + str + " is not an integer.", "value");
				}
			}

			// exp counts the fraction digits, so dividing by 10^exp turns 47 back into 4.7 before
			// the prefix scale applies.
			multiplicator *= Math.Pow(10, exp);
			val /= multiplicator;
			return Create(val);
		}

		/// <summary>
		/// Uses the same grammar as Parse with three differences: 'u' is accepted for micro, a
		/// character that is neither a prefix nor a letter returns false (so 4.7 fails here
		/// although Parse accepts it), and digits accumulate in decimal, so a very long digit
		/// string overflows and throws instead of returning false. An empty string gives true with
		/// a value of 0.
		/// </summary>
		public override bool TryParse(string str, out Unit u)
		{
			char[] strs = str.ToCharArray();
			int i = 0;
			decimal val = 0;
			u = null;
			for(; i < strs.Length; i++) {
				if(!char.IsDigit(strs[i])) {
					break;
				}
				val *= 10;
				val += strs[i] - '0';
			}
			decimal multiplicator = 1;
			char prefix;
			if(i < strs.Length) {
				// 'u' is mapped to 'µ', the micro prefix's symbol, before the prefix lookup, so both
				// spellings are accepted.
				if(strs[i] == 'u') strs[i] = 'µ';
				if(SIPrefix.IsPrefix(strs[i])) {
					multiplicator = (decimal)SIPrefix.GetPrefix(strs[i]).InvScale;
				} else if(char.IsLetter(prefix = strs[i])) {
					switch(prefix) {
						default:
							break;
					}
				} else {
					return false;
				}
				i++;
			}

			int exp = 0;
			for(; i < strs.Length; i++) {
				if(char.IsDigit(strs[i])) {
					val *= 10;
					val += strs[i] - '0';
					exp++;
				} else {
					return false;
				}
			}

			multiplicator *= (decimal)Math.Pow(10, exp);
			u = Create((double)(val / multiplicator));
			return true;
		}

		/// <summary>
		/// Accepts anything double.TryParse takes. Otherwise it trims trailing whitespace and
		/// divides the number in front of a prefix suffix by that prefix's InvScale, or returns 1 /
		/// InvScale for the prefix alone. Micro is tried first by µ, then every short symbol, then
		/// every long name, starting at index 1, so Prefixes[0] never matches. When a string ends
		/// with both a short symbol and a long name, the short one wins. No match throws
		/// ArgumentException.
		/// </summary>
		protected static double parse(string str)
		{
			double val;
			if(double.TryParse(str, out val)) {
				return val;
			} else {
				str = str.TrimEnd();
				if(str.EndsWith("µ")) {
					if(str == "µ")
						return 1.0f / SIPrefix.Micro.InvScale;
					else
						return double.Parse(str.Substring(0, str.Length - "µ".Length)) / SIPrefix.Micro.InvScale;
				}
				for(int i = 1; i < SIPrefix.Prefixes.Length; i++) {
					if(str.EndsWith(SIPrefix.Prefixes[i].ShortPrefix)) {
						if(str == SIPrefix.Prefixes[i].ShortPrefix)
							return 1.0f / SIPrefix.Prefixes[i].InvScale;
						else
							return double.Parse(str.Substring(0, str.Length - SIPrefix.Prefixes[i].ShortPrefix.Length)) / SIPrefix.Prefixes[i].InvScale;
					}
				}

				for(int i = 1; i < SIPrefix.Prefixes.Length; i++) {
					if(str.EndsWith(SIPrefix.Prefixes[i].LongPrefix)) {
						if(str == SIPrefix.Prefixes[i].LongPrefix)
							return 1.0f / SIPrefix.Prefixes[i].InvScale;
						else
							return double.Parse(str.Substring(0, str.Length - SIPrefix.Prefixes[i].LongPrefix.Length)) / SIPrefix.Prefixes[i].InvScale;
					}
				}
				throw new ArgumentException("string is not a number or any number following a SIPrefix (short or long).");
			}
		}

		public override string ToString(double value)
		{
			return ToString(value, SIUnit.PrefixTypes.Short);
		}

		public override string ToString(double value, string format)
		{
			return ToString(value, format, SIUnit.PrefixTypes.Short);
		}

		/// <summary>
		/// Zero and, in Long form, exactly one (when NameSingular is set) are handled before the
		/// logarithm, which gives negative infinity for zero. Infinity and NaN come back as plain
		/// double text.
		/// </summary>
		public string ToString(double value, SIUnit.PrefixTypes _prefixType)
		{
			if(value == 0.0f) {
				switch(_prefixType) {
					case SIUnit.PrefixTypes.Short:
						return "0" + Symbol;
					case SIUnit.PrefixTypes.Long:
						return "0" + this.Name;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			if(value == 1.0f && _prefixType == SIUnit.PrefixTypes.Long) {
				if(NameSingular != null) {
					return "1" + NameSingular;
				}
			}

			if(double.IsInfinity(value) || double.IsNaN(value)) {
				return value.ToString();
			}

			// The first prefix whose LogInterval contains log10|value| is used; if none matches,
			// the method throws ArgumentOutOfRangeException.
			float exp = (float)Math.Log10(Math.Abs(value));
			foreach(var prefix in SIPrefix.Prefixes) {
				if(prefix.LogInterval.Includes(exp)) {
					double scaled = value * prefix.InvScale;
					string result = null;
					// Scaled values in (0, 10) get three decimals (4.7 → 4.700), values in (100,
					// 1e10) get scientific notation (470 → 4.700E2), and all others, including 10
					// to 100 and negatives, are rounded to whole numbers (47 → 47).
					if(0.0f < scaled && scaled < 10.0) {
						result = scaled.ToString("0.000");
					} else if(100 < scaled && scaled < 10000000000.0) {
						result = scaled.ToString("0.000E0");
					} else {
						result = scaled.ToString("0");
					}

					switch(_prefixType) {
						case SIUnit.PrefixTypes.Short:
							return result + prefix.ShortPrefix + Symbol;
						case SIUnit.PrefixTypes.Long:
							return result + prefix.LongPrefix + Name;
						default:
                            throw new ArgumentOutOfRangeException("_prefixType should either be Short or Long.");
					}
				}
			}
			throw new ArgumentOutOfRangeException();
		}

		public string ToString(double value, SIPrefix prefix)
		{
			return (value * prefix.InvScale).ToString("0.000") + prefix.ShortPrefix + Symbol;
		}

		/// <summary>
		/// The 00.000 format pads to at least two integer digits, so a scaled 4.7 prints as 04.700.
		/// </summary>
		public string ToString(double value, SIPrefix prefix, SIUnit.PrefixTypes _prefixType)
		{
			switch(_prefixType) {
				case SIUnit.PrefixTypes.Short:
					return (value * prefix.InvScale).ToString("00.000") + prefix.ShortPrefix + Symbol;
				case SIUnit.PrefixTypes.Long:
					return (value * prefix.InvScale).ToString("00.000") + prefix.LongPrefix + Name;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Chooses the prefix the same way but uses the caller's format. Zero is printed without a
		/// prefix, and there is no special case for one, infinity or NaN.
		/// </summary>
		public string ToString(double value, string format, SIUnit.PrefixTypes _prefixType)
		{
			if(value == 0.0f) {
				switch(_prefixType) {
					case SIUnit.PrefixTypes.Short:
						return value.ToString(format) + Symbol;
					case SIUnit.PrefixTypes.Long:
						return value.ToString(format) + Name;
					default:
						throw new ArgumentOutOfRangeException();
				}
			}

			float exp = (float)Math.Log10(Math.Abs(value));
			foreach(var prefix in SIPrefix.Prefixes) {
				if(prefix.LogInterval.Includes(exp)) {
					switch(_prefixType) {
						case SIUnit.PrefixTypes.Short:
							return (value * prefix.InvScale).ToString(format) + prefix.ShortPrefix + Symbol;
						case SIUnit.PrefixTypes.Long:
							return (value * prefix.InvScale).ToString(format) + prefix.LongPrefix + Name;
						default:
							throw new ArgumentOutOfRangeException();
					}
				}
			}
			throw new ArgumentOutOfRangeException();
		}

		public string ToString(double value, string format, SIPrefix prefix, SIUnit.PrefixTypes _prefixType)
		{
			switch(_prefixType) {
				case SIUnit.PrefixTypes.Short:
					return (value * prefix.InvScale).ToString(format) + prefix.ShortPrefix + Symbol;
				case SIUnit.PrefixTypes.Long:
					return (value * prefix.InvScale).ToString(format) + prefix.LongPrefix + Name;
				default:
					throw new ArgumentOutOfRangeException();
			}
		}

		/// <summary>
		/// Any product or quotient with this unit becomes the plain SIUnit, whatever the other
		/// operand.
		/// </summary>
		protected override UnitBase Multiply(UnitBase ub)
		{
			return StaticUnits.SIUnit;
		}

		protected override UnitBase Divide(UnitBase ub)
		{
			return StaticUnits.SIUnit;
		}
	}
}
