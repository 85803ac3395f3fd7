using Xunit;

namespace BatteryTest.Tests
{
	public class AffixNumericUpDownTests
	{
		[Fact]
		public void TypedTemperatureWithItsUnitBecomesTheValue()
		{
			// The ambient temperature box of BatteryTestForm: a number followed by the unit.
			using (var box = new AffixNumericUpDown { Minimum = -20, Maximum = 100, Suffix = "°C" })
			{
				box.Value = 20;

				box.Text = "30°C";

				Assert.Equal(30m, box.Value);
				Assert.Equal("30°C", box.Text);
			}
		}
	}
}
