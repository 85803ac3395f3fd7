/*
 * Describes the coulomb as Time times Current. The empty divisor array means nothing is divided
 * out, and both Pref fields share these same arrays.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	class ElectricChargeBase : SIDerivedUnitBase
	{
		public ElectricChargeBase()
			: base('e', "ElectricCharge", "Coloumb", "Current*Duration")
		{
			mulBaseUnit = new SIBaseUnitBase[] { StaticUnits.Time, StaticUnits.Current };
			divBaseUnit = new SIBaseUnitBase[] { };
			mulPrefUnit = mulBaseUnit;
			divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new ElectricCharge();
		}

		public override Unit Create(double a)
		{
			return new ElectricCharge(a);
		}
	}
}
