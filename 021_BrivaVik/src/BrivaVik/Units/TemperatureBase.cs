using System;

namespace BrivaVik.Units
{
	/// <summary> Temperature in degrees Celsius (save id 'C'). </summary>
	[Serializable]
	public class TemperatureBase : UnitBase
	{
		/// <summary> The degree sign written before the temperature and angle symbols. </summary>
		public const char DegreeChar = '\u00B0';

		public TemperatureBase() : base('C', "Celsius", DegreeChar + "C", "Celsius") { }

		public override Unit Create() { return new Temperature(); }

		public override Unit Create(double value) { return new Temperature(value); }
	}
}
