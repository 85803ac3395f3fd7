using System;

namespace BrivaVik.Units
{
	/// <summary> The SI base unit of time, the second (save id 't'). </summary>
	[Serializable]
	public class TimeBase : SIBaseUnitBase
	{
		public TimeBase() : base('t', "Time", "s", "seconds", "second") { }

		public override Unit Create() { return new Time(); }

		public override Unit Create(double value) { return new Time(value); }
	}
}
