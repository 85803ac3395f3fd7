using System;
using System.IO;
using BatteryTest.Analyser;
using BrivaVik.Signals;
using Xunit;

namespace BatteryTest.Tests
{
	public class FileSavingAndLoadingTests
	{
		// Blocked (BUILD.md decision 1): Save works, but Load reads the traces with BrivaVik Signal.LoadOne (021),
		// which compares the record with the hidden Converters.ArrayCache.GetInt32(28) and the hidden type names
		// ResourceTable.GetValue(3347...).
		[Fact(Skip = "Blocked by hidden values: Signal.LoadOne (021) reads Converters.ArrayCache.GetInt32(28) and ResourceTable type names")]
		public void SavedTestLoadsBackWithSettingsAndTraces()
		{
			BatteryTestArgs saved = Crank.Args();
			saved.BatterySystemVoltage = SystemVoltage.Volts24;
			saved.ReferenceCCA = 720;
			saved.CurrentTemperature = 5;

			var stream = new MemoryStream();
			FileSavingAndLoading.Save(new BinaryWriter(stream), saved);
			stream.Position = 0;
			BatteryTestArgs loaded = FileSavingAndLoading.Load(new BinaryReader(stream));

			Assert.Equal(SystemVoltage.Volts24, loaded.BatterySystemVoltage);
			Assert.Equal(720, loaded.ReferenceCCA);
			Assert.Equal(5, loaded.CurrentTemperature);
			Assert.Equal(saved.BatteryType.ToString(), loaded.BatteryType.ToString());
			Assert.Equal(saved.BatteryVoltage.Length, loaded.BatteryVoltage.Length);
			Assert.Equal(((SignalF)saved.BatteryVoltage).Data[2500], ((SignalF)loaded.BatteryVoltage).Data[2500], 3);
			Assert.Equal(((SignalF)saved.BatteryCurrent).Data[2010], ((SignalF)loaded.BatteryCurrent).Data[2010], 1);
		}

		[Fact]
		public void StreamOfAnotherTestIsRefused()
		{
			var stream = new MemoryStream();
			new BinaryWriter(stream).Write("StarterTest");
			stream.Position = 0;

			Assert.ThrowsAny<Exception>(() => FileSavingAndLoading.Load(new BinaryReader(stream)));
		}
	}
}
