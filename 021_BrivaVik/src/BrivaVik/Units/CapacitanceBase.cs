/*
 * Describes the farad unit: the constructor fills its dimension arrays, and both Create overloads
 * return a new Capacitance.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	class CapacitanceBase : SIDerivedUnitBase
	{
		public CapacitanceBase()
			: base('A', "Capacitance", "Farad", "Duration<sup>4</sup>*Current<sup>2</sup>/(Length<sup>2</sup>*Mass)")
		{
			mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time, StaticUnits.Time, StaticUnits.Time, StaticUnits.Time, StaticUnits.Current, StaticUnits.Current };
			divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Length, StaticUnits.Length, StaticUnits.Mass };
			// The Pref arrays give the same dimension as ElectricCharge divided by Voltage.
			mulPrefUnit = new SIUnitBase[] { StaticUnits.ElectricCharge };
			divPrefUnit = new SIUnitBase[] { StaticUnits.Voltage };
		}

		public override Unit Create()
		{
			return new Capacitance();
		}

		public override Unit Create(double a)
		{
			return new Capacitance(a);
		}
	}
}
