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
