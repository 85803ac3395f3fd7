/*
 * Defines the velocity unit for the StaticUnits registry as length divided by time, and Create
 * produces Velocity values.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	internal class VelocityBase : SIDerivedUnitBase
	{
		public VelocityBase()
			: base((char)PDS.Numbers.e(84), PDS.Strings.a(3891), PDS.Strings.a(3796), PDS.Strings.a(3792))
		{
			// Sizes and slots come from PDS.Numbers.e. The same arrays are reused below as the
			// prefix arrays, so they share one reference.
			SIBaseUnitBase[] mul = new SIBaseUnitBase[PDS.Numbers.e(0)];
			mul[PDS.Numbers.e(1)] = StaticUnits.Length;
			base.mulBaseUnit = mul;
			SIBaseUnitBase[] div = new SIBaseUnitBase[PDS.Numbers.e(0)];
			div[PDS.Numbers.e(1)] = StaticUnits.Time;
			base.divBaseUnit = div;
			base.mulPrefUnit = mul;
			base.divPrefUnit = div;
		}

		public override Unit Create()
		{
			return new Velocity();
		}

		public override Unit Create(double a)
		{
			return new Velocity(a);
		}
	}
}
