/*
 * Celsius temperature value whose shared unit is StaticUnits.Temperature; it can be cast
 * explicitly from Fahrenheit.
 */
namespace BrivaVik.Units
{
	/// <summary> A temperature in degrees Celsius. </summary>
	public class Temperature : Unit
	{
		/// <summary>
		/// (212 − 32) × 5 / 9 = 100, so 212 °F becomes 100 °C.
		/// </summary>
		public static explicit operator Temperature(TemperatureF t) { return new Temperature((t.Value - 32.0) * 5.0 / 9.0); }

		protected override UnitBase UnitBase { get { return StaticUnits.Temperature; } }

		public Temperature() { }
		public Temperature(double value) : base(value) { }
		public Temperature(Temperature t) : base(t) { }

		protected override object clone() { return new Temperature(this); }
	}
}
