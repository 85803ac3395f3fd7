/*
 * Tests the battery-test analyser on the generated crank from Crank. Some tests run the whole
 * analysis through its background-worker interface and check the single error type it reports and
 * which step results are flagged as errors. Others set signals and times on an analyser by hand
 * and run only the charging steps, so each step's handling of short or missing data can be checked
 * alone. Analyse blocks until completion and returns the analyser passed back as the result.
 */
using System;
using System.ComponentModel;
using System.Linq;
using System.Threading;
using BatteryTest.Analyser;
using BatteryTest.Interfaces;
using BrivaVik.Signals;
using BrivaVik.Units;
using Xunit;

namespace BatteryTest.Tests
{
	public class BatteryTestAnalyserTests
	{
		public BatteryTestAnalyserTests()
		{
			// xUnit builds a new instance for each test, so type registration runs before every
			// test.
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
				// Only the first completion carrying the analyser is kept, and a completion with
				// only an error also releases the wait, so the error is reported by the assert
				// below instead of a timeout.
				if (e.Result is BatteryTestAnalyser r && result == null) { result = r; done.Set(); }
				else if (error != null) done.Set();
			};
			analyser.RunWorkerAsync(args);
			// Wait returns false after two minutes, failing the test instead of hanging it.
			Assert.True(done.Wait(TimeSpan.FromMinutes(2)), "analysis did not complete");
			Assert.Null(error);
			return result;
		}

		[Fact]
		public void RestingBatteryWithoutCrankIsReportedAsPossibleBadConnections()
		{
			// Leads on a battery at rest and nobody cranking: both traces stay flat.
			BatteryTestAnalyser result = Analyse(Crank.Args(withCrank: false));

			// Assert.Single fails unless exactly one error was collected.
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
		public void ChargingStepsGiveNoResultWhenTheCaptureEndsAtTheCrank()
		{
			// The capture stops 5 ms after the crank ends and the voltage reaches the charging level:
			// too little is left to measure charging, so the steps report an error, not a grade.
			var analyser = new BatteryTestAnalyser { Args = Crank.Args() };
			// 6000 samples at 1 ms span 0 to 5.999 s, so with the crank ending at 5.995 s only
			// about five samples follow it.
			var signal = new SignalF(Enumerable.Repeat(14.2f, 6000).ToArray()) { ScaleX = Crank.SampleInterval };
			analyser.Signals.BatteryVoltage = signal;
			analyser.Signals.BatteryVoltageLP = signal;
			analyser.Signals.BatteryCurrentLLP = new SignalF(new float[6000]) { ScaleX = Crank.SampleInterval };
			analyser.CrankingTimes.Stop = new Time(5.995);
			analyser.CrossingPoints.FullyCharging = new Time(5.995);

			analyser.ChargingVoltage.Run(analyser);
			analyser.ChargingCurrent.Run(analyser);
			analyser.ChargingRipple.Run(analyser);

			Assert.True(analyser.ChargingVoltage.Error);
			Assert.True(analyser.ChargingCurrent.Error);
			Assert.True(analyser.ChargingRipple.Error);
		}

		[Fact]
		public void ChargingCurrentWithoutAChargingCrossingGivesNoResult()
		{
			// The voltage never rose through the charging level after the crank (the engine did not start).
			var analyser = new BatteryTestAnalyser { Args = Crank.Args() };
			// Only the current trace and crank end are set; FullyCharging is left unset to stand
			// for no crossing.
			analyser.Signals.BatteryCurrentLLP = new SignalF(new float[6000]) { ScaleX = Crank.SampleInterval };
			analyser.CrankingTimes.Stop = new Time(3);

			analyser.ChargingCurrent.Run(analyser);

			Assert.True(analyser.ChargingCurrent.Error);
		}

		[Fact]
		public void CompletionIsRaisedOnceWithTheAnalyserForAFinishedOrAStoppedRun()
		{
			// The 4 s capture ends before the run finishes, stopping with NotEnoughDataException
			// as the last test checks.
			foreach (BatteryTestArgs args in new[] { Crank.Args(), Crank.Args(seconds: 4) })
			{
				var analyser = new BatteryTestAnalyser();
				var results = new System.Collections.Concurrent.ConcurrentQueue<object>();
				var first = new ManualResetEventSlim();
				analyser.RunWorkerCompleted += (s, e) => { results.Enqueue(e.Error ?? e.Result); first.Set(); };
				analyser.RunWorkerAsync(args);
				Assert.True(first.Wait(TimeSpan.FromMinutes(2)), "analysis did not complete");
				// Waiting a second lets any second completion arrive before the queue is checked
				// for exactly one entry.
				Thread.Sleep(1000);

				Assert.Same(analyser, Assert.Single(results));
			}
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
