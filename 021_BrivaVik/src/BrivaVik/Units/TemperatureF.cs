/*
 * Fahrenheit temperature value whose shared unit is StaticUnits.TemperatureF; it can be cast
 * explicitly from Celsius.
 */
namespace BrivaVik.Units
{
	/// <summary> A temperature in degrees Fahrenheit. </summary>
	public class TemperatureF : Unit
	{
		/// <summary>
		/// 100 × 9 / 5 + 32 = 212, so 100 °C becomes 212 °F; the two casts undo each other apart
		/// from rounding.
		/// </summary>
		public static explicit operator TemperatureF(Temperature t) { return new TemperatureF(t.Value * 9.0 / 5.0 + 32.0); }

		protected override UnitBase UnitBase { get { return StaticUnits.TemperatureF; } }

		public TemperatureF() { }
		public TemperatureF(double value) : base(value) { }
		public TemperatureF(TemperatureF t) : base(t) { }

		protected override object clone() { return new TemperatureF(this); }
	}
}
