using System;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP
{
	/// <summary>
	/// Representation of a GForce SIUnit derived Unit object value </summary>
	public class GForce : SIDerivedUnit
	{
		private readonly UnitBase unitBase;

		/// <summary>
		/// Equality in + and - compares UnitBase references, so values need the same singleton base
		/// to be combined.
		/// </summary>
		public GForce(UnitBase unitBase, double value) : base(value)
		{
			this.unitBase = unitBase;
		}

		/// <returns> A GForce object with an Value
		/// set to parameter valueInG.</returns>
		/// <param name="valueInG"> The value in g.</param>
		public GForce(double valueInG) : base(valueInG)
		{
			// Assumes G if empty
			if (unitBase == null)
				unitBase = GForceBase.Instance;
		}

		/// <summary>
		/// Constructor used by the Create() method.
		/// </summary>
		/// <returns> A GForce object with UnitBase set to the
		/// value of parameter unitBase.</returns>
		internal GForce(UnitBase unitBase)
		{
			this.unitBase = unitBase;
		}

		/// <summary>
		/// Private constructor used by the clone() method.
		/// </summary>
		/// <returns> A GForce object with UnitBase and Value set to
		/// the unit and value of the GForce object
		/// given as parameter value.</returns>
		/// <param name="value"> The GForce object to be copied.</param>
		private GForce(GForce value) : base(value)
		{
			unitBase = value.unitBase;
		}

		protected override UnitBase UnitBase => unitBase;

		/// <summary>
		/// cast explicit to double
		/// </summary>
		public static explicit operator double(GForce u)
		{
			return u.Value;
		}

		/// <summary>
		/// cast explicit from double
		/// </summary>
		public static explicit operator GForce(double value)
		{
			return new GForce(value);
		}

		/// <summary>
		/// binary addition operator, only allowed for the same units
		/// </summary>
		public static GForce operator +(GForce t0, GForce t1)
		{
			// Values in dBg or m/s² cannot be added to values in g. They must be converted first.
			if (t0.UnitBase == t1.UnitBase)
				return new GForce(t0.UnitBase, t0.Value + t1.Value);

			throw new Exception("Cannot add GForce values expressed in different units here.  Implicit conversion of units is not supported.");
		}

		/// <summary>
		/// binary subtraction operator, only allowed for the same units
		/// </summary>
		public static GForce operator -(GForce t0, GForce t1)
		{
			if (t0.UnitBase == t1.UnitBase)
				return new GForce(t0.UnitBase, t0.Value - t1.Value);

			throw new Exception("Cannot subtract GForce values expressed in different units here.  Implicit conversion of units is not supported.");
		}

		/// <summary>
		/// binary ratio operator (new unit = old unit 1 / old unit 2)
		/// </summary>
		public static SIUnit operator /(GForce t0, GForce t1)
		{
			return new SIUnit(t0.Value / t1.Value);
		}

		protected override object clone()
		{
			return new GForce(this);
		}
	}

	/// <summary>
	/// The unit object base for G-Force units
	/// </summary>
	[Serializable]
	public class GForceBase : SIDerivedUnitBase
	{
		/// <summary>
		/// The static constructor creates the singleton before its first use. Instance has a public
		/// setter, so replacing it changes which base counts as g for new values.
		/// </summary>
		static GForceBase()
		{
			Instance = new GForceBase();
		}

		/// <returns> A GForceBase instance with value
		/// 1.0.</returns>
		private GForceBase()
			: base('ᅇ', "G-Force", "g", "g's")
		{
		}

		/// <summary>
		/// Returns a new G-Force unit object </summary>
		public override Unit Create()
		{
			return new GForce(this);
		}

		/// <summary>
		/// Returns a new G-Force unit object </summary>
		public override Unit Create(double value)
		{
			return new GForce(this, value);
		}

		public static GForceBase Instance { get; set; }
	}

	/// <summary>
	/// The unit object base for G-Force decibel units
	/// </summary>
	[Serializable]
	public class GForceDecibelBase : SIDerivedUnitBase
	{
		static GForceDecibelBase()
		{
			Instance = new GForceDecibelBase();
		}

		/// <summary>
		/// Returns a GForceDecibelBase instance.
		/// </summary>
		private GForceDecibelBase()
			: base('ᅈ', "Decibel (g)", "dBg", "dBg")
		{
		}

		/// <summary>
		/// Returns a new GForceDecibel unit object.
		/// </summary>
		/// <returns>A new GForceDecibel unit object.</returns>
		public override Unit Create()
		{
			// The decibel base also creates GForce objects, and these carry this base as their
			// unit.
			return new GForce(this);
		}

		/// <summary>
		/// Returns a new GForceDecibel unit object </summary>
		public override Unit Create(double value)
		{
			return new GForce(this, value);
		}

		public static GForceDecibelBase Instance { get; set; }
	}
}
