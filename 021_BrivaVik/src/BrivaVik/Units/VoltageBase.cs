/*
 * Describes voltage to the unit registry as mass times length squared over time cubed times
 * current. It also maps products with current to power and quotients with current to resistance.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	internal class VoltageBase : SIDerivedUnitBase
	{
		public VoltageBase()
			: base((char)PDS.Numbers.e(85), PDS.Strings.a(3734), PDS.Strings.a(3726), PDS.Strings.a(3720))
		{
			// Array sizes and slot indexes come from PDS.Numbers.e. The prefix arrays assigned at
			// the end point to these same arrays rather than to copies.
			SIBaseUnitBase[] mul = new SIBaseUnitBase[PDS.Numbers.e(5)];
			mul[PDS.Numbers.e(1)] = StaticUnits.Length;
			mul[PDS.Numbers.e(0)] = StaticUnits.Length;
			mul[PDS.Numbers.e(2)] = StaticUnits.Mass;
			base.mulBaseUnit = mul;
			SIBaseUnitBase[] div = new SIBaseUnitBase[PDS.Numbers.e(12)];
			div[PDS.Numbers.e(1)] = StaticUnits.Time;
			div[PDS.Numbers.e(0)] = StaticUnits.Time;
			div[PDS.Numbers.e(2)] = StaticUnits.Time;
			div[PDS.Numbers.e(5)] = StaticUnits.Current;
			base.divBaseUnit = div;
			base.mulPrefUnit = mulBaseUnit;
			base.divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Voltage();
		}

		public override Unit Create(double a)
		{
			return new Voltage(a);
		}

		/// <summary>
		/// Any factor other than current falls back to the generic StaticUnits.SIUnit definition.
		/// </summary>
		protected override UnitBase Multiply(UnitBase a)
		{
			if (a == StaticUnits.Current)
			{
				return StaticUnits.Power;
			}
			return StaticUnits.SIUnit;
		}

		/// <summary>
		/// Mirrors Multiply: dividing by current yields resistance, and any other divisor gives the
		/// generic SIUnit.
		/// </summary>
		protected override UnitBase Divide(UnitBase a)
		{
			if (a == StaticUnits.Current)
			{
				return StaticUnits.Resistance;
			}
			return StaticUnits.SIUnit;
		}
	}
}
