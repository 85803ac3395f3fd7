/*
 * Registers volume as length cubed with no divided base units, and Create returns Volume objects.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	internal class VolumeBase : SIDerivedUnitBase
	{
		public VolumeBase()
			: base((char)PDS.Numbers.e(86), PDS.Strings.a(3765), PDS.Strings.a(3669), PDS.Strings.a(3665))
		{
			SIBaseUnitBase[] mul = new SIBaseUnitBase[PDS.Numbers.e(5)];
			mul[PDS.Numbers.e(1)] = StaticUnits.Length;
			mul[PDS.Numbers.e(0)] = StaticUnits.Length;
			mul[PDS.Numbers.e(2)] = StaticUnits.Length;
			base.mulBaseUnit = mul;
			// The divisor array is allocated even though it holds no units, and divPrefUnit below
			// shares it.
			base.divBaseUnit = new SIBaseUnitBase[PDS.Numbers.e(1)];
			base.mulPrefUnit = mulBaseUnit;
			base.divPrefUnit = divBaseUnit;
		}

		public override Unit Create()
		{
			return new Volume();
		}

		public override Unit Create(double a)
		{
			return new Volume(a);
		}
	}
}
