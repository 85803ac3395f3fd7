/*
 * Describes the ampere as an SI base unit whose Create overloads return Current instances.
 */
using System;

namespace BrivaVik.Units
{
	[Serializable]
	class CurrentBase : SIBaseUnitBase
	{
		public CurrentBase()
			: base('I', "ElectricCurrent", "Ampere", "Ampere")
		{
		}

		public override Unit Create()
		{
			return new Current();
		}

		public override Unit Create(double a)
		{
			return new Current(a);
		}
	}
}
