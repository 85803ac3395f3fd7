using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Runtime.Serialization;

namespace BrivaVik.Units
{
	/// <summary>
	/// Describes a unit of measure: its save id, quantity, symbol and names. One shared instance per
	/// unit is kept in <see cref="UnitsBySaveId"/>, so a saved id loads back as that instance.
	/// A plain UnitBase is the dimensionless unit (or a named unit with no scaling, e.g. "RPM").
	/// </summary>
	[Serializable]
	public class UnitBase : ISerializable
	{
		/// <summary> Save id of computed units (products and quotients of base units). </summary>
		public const char CHR_ID = 'D';

		/// <summary> The first instance made of each save id. </summary>
		public static readonly Dictionary<char, UnitBase> UnitsBySaveId = new Dictionary<char, UnitBase>();

		private readonly char saveID;
		private readonly string quantity;
		private readonly string symbol;
		private readonly string name;
		private readonly string nameSingular;

		public static UnitBase operator *(UnitBase u0, UnitBase u1) { return u0.Multiply(u1); }
		public static UnitBase operator /(UnitBase u0, UnitBase u1) { return u0.Divide(u1); }

		/// <summary> The dimensionless unit: no symbol. </summary>
		public UnitBase() : this('U', "", "", "") { }

		/// <summary> A unit known only by its symbol; it has no save id of its own and is not registered. </summary>
		public UnitBase(string symbol) : this(CHR_ID, symbol, symbol, null, symbol) { }

		public UnitBase(char saveID, string quantity, string symbol, string name)
			: this(saveID, quantity, symbol, null, name) { }

		public UnitBase(char saveID, string quantity, string symbol, string nameSingular, string name)
		{
			this.saveID = saveID;
			this.quantity = quantity;
			this.symbol = symbol;
			this.nameSingular = nameSingular;
			this.name = name;
			// Computed units (and units known only by their symbol) share CHR_ID and are not looked
			// up by it.
			if (saveID == CHR_ID) return;
			lock (UnitsBySaveId)
			{
				if (!UnitsBySaveId.ContainsKey(saveID))
					UnitsBySaveId.Add(saveID, this);
			}
		}

		/// <summary> Form with a numeric save id, written by symbol, singular and plural name. </summary>
		public UnitBase(int saveID, string symbol, string nameSingular, string name)
			: this((char)saveID, symbol, symbol, nameSingular, name) { }

		public char SaveID { get { return saveID; } }
		public string Quantity { get { return quantity; } }
		public string Symbol { get { return symbol; } }
		public string Name { get { return name; } }
		public string NameSingular { get { return nameSingular; } }

		/// <summary> A value of zero in this unit. </summary>
		public virtual Unit Create() { return Create(0.0); }

		public virtual Unit Create(double value) { return new Unit(this, value); }

		/// <summary>
		/// Reads a number followed by the symbol or the name (or nothing), e.g. "12.5RPM".
		/// Throws FormatException when the text is not such a number.
		/// </summary>
		public virtual Unit Parse(string str)
		{
			if (str == null) throw new ArgumentNullException("str");
			string s = StripSuffix(str.Trim(), symbol);
			if (s.Length == str.Trim().Length) s = StripSuffix(s, name);
			if (s.Length == str.Trim().Length) s = StripSuffix(s, nameSingular);
			return Create(double.Parse(s.Trim(), NumberStyles.Float, CultureInfo.CurrentCulture));
		}

		public virtual bool TryParse(string str, out Unit unit)
		{
			try
			{
				unit = Parse(str);
				return true;
			}
			catch (Exception ex) when (ex is FormatException || ex is ArgumentException || ex is OverflowException)
			{
				unit = null;
				return false;
			}
		}

		/// <summary> The value followed by the symbol, e.g. "12.5RPM". </summary>
		public virtual string ToString(double value) { return value.ToString() + symbol; }

		public virtual string ToString(double value, string format) { return value.ToString(format) + symbol; }

		public override string ToString() { return symbol; }

		/// <summary> Unit of a product: the dimensionless unit unless a unit says otherwise. </summary>
		protected virtual UnitBase Multiply(UnitBase ub) { return StaticUnits.Unit; }

		protected virtual UnitBase Divide(UnitBase ub) { return StaticUnits.Unit; }

		/// <summary> Writes the save id; <see cref="StaticUnits.Load"/> reads it back. </summary>
		public void Save(BinaryWriter bw) { bw.Write(saveID); }

		/// <summary> Unit bases are shared and immutable, so the clone is the instance itself. </summary>
		public UnitBase Clone() { return this; }

		void ISerializable.GetObjectData(SerializationInfo info, StreamingContext context)
		{
			info.SetType(typeof(UnitBaseSerializationHelper));
			info.AddValue(PDS.Strings.a(3865), saveID);
		}

		internal static string StripSuffix(string s, string suffix)
		{
			if (!string.IsNullOrEmpty(suffix) && s.EndsWith(suffix, StringComparison.Ordinal))
				return s.Substring(0, s.Length - suffix.Length);
			return s;
		}
	}
}
