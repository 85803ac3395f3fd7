/*
 * Describes the siemens as Time³·Current² over Length²·Mass, with Create overloads returning
 * Conductance values.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	class ConductanceBase : SIDerivedUnitBase
	{
		public ConductanceBase()
			: base('µ', "Conductance", "Siemens", "Duration<sup>3</sup>*Current<sup>2</sup>/(Length<sup>2</sup>*Mass)")
		{
			mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time, StaticUnits.Time, StaticUnits.Time, StaticUnits.Current, StaticUnits.Current };
			divBaseUnit = new SIBaseUnitBase[] { StaticUnits.Length, StaticUnits.Length, StaticUnits.Mass };
			// The Pref fields hold the same array references as the base-unit fields, so a change
			// to one array's contents shows in both.
			mulPrefUnit = mulBaseUnit;
			divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Conductance();
		}

		public override Unit Create(double a)
		{
			return new Conductance(a);
		}
	}
}
