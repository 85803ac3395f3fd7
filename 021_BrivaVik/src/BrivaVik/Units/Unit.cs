using System;

namespace BrivaVik.Units
{
	/// <summary>
	/// A value in a unit. Subclasses name their unit through <see cref="UnitBase"/>; a plain Unit
	/// carries the unit base that created it (the dimensionless unit by default).
	/// </summary>
	public class Unit : ICloneable
	{
		protected double _value;
		private readonly UnitBase _base;

		/// <summary> The quotient of two values, in the unit the first unit gives for the division. </summary>
		public static Unit operator /(Unit u0, Unit u1)
		{
			return (u0.Base / u1.Base).Create(u0.Value / u1.Value);
		}

		public static Unit operator *(Unit u0, Unit u1)
		{
			return (u0.Base * u1.Base).Create(u0.Value * u1.Value);
		}

		public Unit() { }

		public Unit(double value) { _value = value; }

		public Unit(Unit unit)
		{
			_value = unit._value;
			_base = unit._base;
		}

		internal Unit(UnitBase unitBase, double value)
		{
			_base = unitBase;
			_value = value;
		}

		public double Value
		{
			get { return _value; }
			set { _value = value; }
		}

		protected virtual UnitBase UnitBase
		{
			get { return _base ?? StaticUnits.Unit; }
		}

		public UnitBase Base { get { return UnitBase; } }

		public Unit Clone() { return (Unit)clone(); }

		object ICloneable.Clone() { return clone(); }

		protected virtual object clone() { return new Unit(this); }

		public override string ToString() { return UnitBase.ToString(_value); }

		public virtual string ToString(string format) { return UnitBase.ToString(_value, format); }
	}
}
