/*
 * These tests cover units: parsing text with SI prefixes and optional spaces, formatting values
 * back with a prefix, and arithmetic that keeps the unit types. They also check UnitBase instances
 * made from a bare symbol, saving and loading units so the shared instances come back, and Voltage
 * throwing HiddenValueException on every read. The constructor pins the invariant culture so
 * decimal points parse and print as '.' on any machine.
 */
using System;
using System.Globalization;
using System.IO;
using System.Threading;
using BrivaVik.Units;
using Converters;
using Xunit;

namespace BrivaVik.Units.Tests
{
	/// <summary> Units: parsing and formatting with SI prefixes, arithmetic, save ids and hidden units. </summary>
	public class UnitTests
	{
		/// <summary>
		/// xUnit makes a new instance for each test, so this runs before every test on the thread
		/// that runs it.
		/// </summary>
		public UnitTests()
		{
			Thread.CurrentThread.CurrentCulture = CultureInfo.InvariantCulture;
		}

		[Fact]
		public void Time_ParsesAndFormatsWithSIPrefixes()
		{
			Assert.Equal(0.0025, StaticUnits.Time.Parse("2.5 ms").Value, 12);
			Assert.Equal(0.0025, StaticUnits.Time.Parse("2.5ms").Value, 12);
			Assert.Equal(4.7e-6, StaticUnits.Time.Parse("4.7µs").Value, 15);
			Assert.Equal(12.0, StaticUnits.Time.Parse(" 12 s ").Value, 12);
			// A bare number with no symbol is read as seconds.
			Assert.Equal(0.5, StaticUnits.Time.Parse("0.5").Value, 12);

			Assert.Equal("2.5ms", StaticUnits.Time.ToString(0.0025));
			// 1500 formats with the k prefix as 1.5ks, and 0 gets no prefix.
			Assert.Equal("1.5ks", StaticUnits.Time.ToString(1500));
			Assert.Equal("0s", StaticUnits.Time.ToString(0));
			Assert.Equal("2.5ms", new Time(0.0025).ToString());
		}

		[Fact]
		public void Parse_RejectsTextThatIsNotAValue()
		{
			Unit u;
			// An unknown prefix makes Parse throw, while TryParse returns false with a null
			// result.
			Assert.Throws<FormatException>(() => StaticUnits.Time.Parse("2.5 qs"));
			Assert.False(StaticUnits.Time.TryParse("fast", out u));
			Assert.Null(u);
			Assert.True(StaticUnits.Time.TryParse("3 ks", out u));
			Assert.IsType<Time>(u);
			Assert.Equal(3000.0, u.Value, 9);
		}

		[Fact]
		public void Arithmetic_KeepsTheUnitTypes()
		{
			Time t = new Time(0.002) + new Time(0.003);
			// ~ inverts the time: 1 / 0.005 s = 200, and the result is a Frequency whose Base is
			// the shared frequency unit.
			Frequency f = ~t;
			// Dividing two frequencies gives a plain SIUnit ratio, 50 / 200 = 0.25.
			SIUnit ratio = new Frequency(50) / new Frequency(200);
			ElectricCharge c = new ElectricCharge(1e-6) + new ElectricCharge(2.2e-6);

			Assert.Equal(0.005, t.Value, 12);
			Assert.Equal(200.0, f.Value, 9);
			Assert.Same(StaticUnits.Frequency, f.Base);
			Assert.Equal(0.25, ratio.Value, 12);
			Assert.Equal(3.2e-6, c.Value, 15);
			Assert.Equal("3.2µColoumb", c.ToString());
			// 68 °F converts to (68 − 32)·5/9 = 20 °C.
			Assert.Equal(20.0, ((Temperature)new TemperatureF(68)).Value, 9);
		}

		[Fact]
		public void PlainUnit_FromItsSymbol_ParsesAndCreatesValuesInThatUnit()
		{
			// A unit built from just a symbol parses that symbol and creates values whose Base is
			// this same instance.
			var rpm = new UnitBase("RPM");
			Unit u = rpm.Parse("1200RPM");

			Assert.Equal(1200.0, u.Value);
			Assert.Same(rpm, u.Base);
			Assert.Equal("750RPM", rpm.ToString(750));
			Assert.Equal("", StaticUnits.Unit.Symbol);
		}

		[Fact]
		public void SaveAndLoad_ReadsBackTheSameSharedUnit()
		{
			var ms = new MemoryStream();
			var bw = new BinaryWriter(ms);
			StaticUnits.Time.Save(bw);
			FrequencyRpm.Instance.Save(bw);
			StaticUnits.TemperatureF.Save(bw);
			StaticUnits.Current.Save(bw);
			// Current.Save is followed by a double, which LoadUnit reads as a Current value of
			// 0.125. The trailing char is not a unit record.
			bw.Write(0.125);
			bw.Write('\u0001');
			bw.Flush();
			ms.Position = 0;
			var br = new BinaryReader(ms);

			// Load returns the shared instances themselves, not equal copies.
			Assert.Same(StaticUnits.Time, StaticUnits.Load(br));
			Assert.Same(FrequencyRpm.Instance, StaticUnits.Load(br));
			Assert.Same(StaticUnits.TemperatureF, StaticUnits.Load(br));
			Unit current = StaticUnits.LoadUnit(br);
			Assert.IsType<Current>(current);
			Assert.Equal(0.125, current.Value);
			// The trailing char makes Load throw the file-format error.
			Assert.Throws<BrivaVik.Data.Files.BrivaVikFileErrorException>(() => StaticUnits.Load(br));
		}

		[Fact]
		public void HiddenUnit_FailsAlone_WithTheResourceMessage()
		{
			var ex = Assert.Throws<HiddenValueException>(() => StaticUnits.Voltage);
			Assert.Contains("resource this source does not include", ex.Message);
			// Asking again fails the same way, and the units written in plain code still work.
			Assert.Throws<HiddenValueException>(() => StaticUnits.Voltage);
			Assert.Equal("°C", StaticUnits.Temperature.Symbol);
			Assert.Equal("°F", StaticUnits.TemperatureF.Symbol);
			Assert.Equal("20mAmpere", StaticUnits.Current.ToString(0.02));
		}
	}
}
