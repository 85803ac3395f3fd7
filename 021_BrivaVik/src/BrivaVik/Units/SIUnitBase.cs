using System;
using System.Globalization;

namespace BrivaVik.Units
{
	/// <summary>
	/// A unit that is written with SI prefixes: 0.0025 s prints as "2.5ms", and "2.5 ms" parses
	/// back to 0.0025.
	/// </summary>
	[Serializable]
	public class SIUnitBase : UnitBase
	{
		/// <summary> The dimensionless SI unit. </summary>
		public SIUnitBase() : base('S', "", "", "") { }

		public SIUnitBase(char saveID, string quantity, string symbol, string name)
			: base(saveID, quantity, symbol, name) { }

		public SIUnitBase(char saveID, string quantity, string symbol, string name, string nameSingular)
			: base(saveID, quantity, symbol, nameSingular, name) { }

		public override Unit Create(double value) { return new SIUnit(value); }

		/// <summary> The value with the prefix its magnitude calls for. </summary>
		public override string ToString(double value)
		{
			return ToString(value, SIUnit.GetPrefix(value) ?? SIPrefix.NoPrefix);
		}

		public override string ToString(double value, string format)
		{
			return ToString(value, format, SIUnit.GetPrefix(value) ?? SIPrefix.NoPrefix, SIUnit.PrefixTypes.Short);
		}

		/// <summary> The value scaled to the given prefix, with up to four significant figures. </summary>
		public string ToString(double value, SIPrefix prefix)
		{
			return ToString(value, "G4", prefix, SIUnit.PrefixTypes.Short);
		}

		public string ToString(double value, string format, SIPrefix prefix, SIUnit.PrefixTypes prefixType)
		{
			string number = (value / prefix.InvScale).ToString(format);
			if (prefixType == SIUnit.PrefixTypes.Long)
				return number + prefix.LongPrefix + Name;
			return number + prefix.ShortPrefix + Symbol;
		}

		/// <summary>
		/// Reads a number, an optional prefix and the symbol or name, e.g. "2.5 ms", "2.5m",
		/// "3 kiloAmpere" or "4700".
		/// </summary>
		public override Unit Parse(string str)
		{
			if (str == null) throw new ArgumentNullException("str");
			string s = str.Trim();
			string rest = StripSuffix(s, Symbol);
			bool longForm = false;
			if (rest.Length == s.Length)
			{
				rest = StripSuffix(s, Name);
				longForm = rest.Length != s.Length;
			}
			rest = rest.TrimEnd();
			double scale = 1.0;
			double number;
			if (!double.TryParse(rest, NumberStyles.Float, CultureInfo.CurrentCulture, out number))
			{
				SIPrefix prefix = null;
				for (int i = 1; i < SIPrefix.Prefixes.Length && prefix == null; i++)
				{
					string p = longForm ? SIPrefix.Prefixes[i].LongPrefix : SIPrefix.Prefixes[i].ShortPrefix;
					if (rest.EndsWith(p, StringComparison.Ordinal)) prefix = SIPrefix.Prefixes[i];
				}
				if (prefix == null) throw new FormatException("\"" + str + "\" is not a value in " + Symbol + ".");
				scale = prefix.InvScale;
				string p2 = longForm ? prefix.LongPrefix : prefix.ShortPrefix;
				number = double.Parse(rest.Substring(0, rest.Length - p2.Length).Trim(), NumberStyles.Float, CultureInfo.CurrentCulture);
			}
			return Create(number * scale);
		}
	}
}
