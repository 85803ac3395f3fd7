using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using BatteryTest.Analyser;
using BatteryTest.Interfaces;
using Xunit;

namespace BatteryTest.Tests
{
	public class BatteryTestAnalyserTests
	{
		public BatteryTestAnalyserTests()
		{
			MelnoZa.Bootstrap.RegisterTypes();
		}

		/// <summary> Runs the analyser as BatteryTestForm.StartAnalyse does and returns the completed analyser. </summary>
		private static BatteryTestAnalyser Analyse(BatteryTestArgs args)
		{
			var analyser = new BatteryTestAnalyser();
			var done = new ManualResetEventSlim();
			BatteryTestAnalyser result = null;
			Exception error = null;
			analyser.RunWorkerCompleted += (s, e) =>
			{
				if (e.Error != null) error = e.Error;
				if (e.Result is BatteryTestAnalyser r && result == null) { result = r; done.Set(); }
				else if (error != null) done.Set();
			};
			analyser.RunWorkerAsync(args);
			Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "analysis did not complete");
			Assert.Null(error);
			return result;
		}

		// Blocked (BUILD.md decision 1): CrankingTimesProcessor runs BrivaVik DeriveFilter.Run, which reads the
		// hidden Converters.ArrayCache.GetInt32(2); the analysis stops there with HiddenValueException.
		[Fact(Skip = "Blocked by a hidden value: DeriveFilter.Run (021) reads Converters.ArrayCache.GetInt32(2)")]
		public void CrankIsAnalysedIntoBatteryMotorAndChargingResults()
		{
			BatteryTestAnalyser result = Analyse(Crank.Args());

			Assert.Empty(result.Errors);
			Assert.InRange(result.CrankingTimes.Start.Value, 2.0, 2.1);
			Assert.InRange(result.CrankingTimes.Stop.Value, 2.9, 3.2);

			Assert.InRange(result.InitialVoltage.Value, 12.55, 12.65);
			Assert.False(result.StateOfCharge.Error);
			Assert.Equal(TestResult.Pass, result.StateOfCharge.Result);
			Assert.EndsWith("%", result.StateOfCharge.StringValue);

			// The crank: lowest voltage at the current peak, the drop from rest, the peak current.
			Assert.InRange(result.LowestVoltage.Value, 8.9, 9.4);
			Assert.InRange(result.VoltageDrop.Value, 3.2, 3.7);
			Assert.InRange(result.MaximumCurrent.Value, 400, 460);

			// Resistances: the battery's sag over current, and the motor's voltage over current.
			Assert.InRange(result.BatteryResistance.Value, 0.0075, 0.0085);
			Assert.Equal(TestResult.Pass, result.BatteryResistance.Result);
			Assert.False(result.MotorResistance.Error);
			Assert.InRange(result.MotorResistance.Value, 0.018, 0.03);

			// Charging at 14.2 V (2.37 V a cell at 20 °C) is charging, within the limit.
			Assert.InRange(result.ChargingVoltage.Value, 14.1, 14.3);
			Assert.Equal(TestResult.Pass, result.ChargingVoltage.Result);
			Assert.Equal(ChargingStatus.Charging, result.ChargingStatus.EnumValue);
			Assert.Equal(TestResult.Pass, result.ChargingStatus.Result);

			// Every listed result has a text for the results list.
			foreach (IStepReport step in result.DisplayOrder.OfType<IStepReport>())
			{
				Assert.False(string.IsNullOrEmpty(step.Description));
			}
		}

		[Fact]
		public void RestingBatteryWithoutCrankIsReportedAsPossibleBadConnections()
		{
			// Leads on a battery at rest and nobody cranking: both traces stay flat.
			BatteryTestAnalyser result = Analyse(Crank.Args(withCrank: false));

			Assert.IsType<CheckConnectionsException>(Assert.Single(result.Errors));
			Assert.Null(result.CrankingTimes.Start);
			Assert.True(result.InitialVoltage.Error);
		}

		[Fact]
		public void MissingVoltageTraceIsReported()
		{
			BatteryTestArgs args = Crank.Args();
			args.BatteryVoltage = null;

			BatteryTestAnalyser result = Analyse(args);

			Assert.IsType<VoltageNullException>(Assert.Single(result.Errors));
		}

		[Fact]
		public void TooShortCaptureStopsWithNotEnoughData()
		{
			BatteryTestAnalyser result = Analyse(Crank.Args(seconds: 4));

			Assert.IsType<NotEnoughDataException>(Assert.Single(result.Errors));
			Assert.True(result.InitialVoltage.Error);
		}
	}
}
