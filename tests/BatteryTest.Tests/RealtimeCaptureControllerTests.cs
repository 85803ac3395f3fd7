using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Text;
using System.Threading;
using System.Windows.Forms;
using BrivaVik.Signals;
using MelnoZa.Common;
using Velbebex.Devices;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BatteryTest.Tests
{
	/// <summary>
	/// The capture over the scope stand-in (stubs/native/ps4000a.c), opened through 015's device class and
	/// handed over as BatteryTestForm's Converter setter does once the licence check has passed (the form
	/// itself cannot be built here: its SignalView reads hidden values).
	/// </summary>
	public class RealtimeCaptureControllerTests : IDisposable
	{
		private readonly string input = Path.Combine(Path.GetTempPath(), "battery-crank-" + Guid.NewGuid().ToString("N") + ".txt");

		public RealtimeCaptureControllerTests()
		{
			// The generated crank on channel A (volts) and B (amps), 1 ms a sample.
			var args = Crank.Args();
			float[] volts = ((SignalF)args.BatteryVoltage).Data;
			float[] amps = ((SignalF)args.BatteryCurrent).Data;
			var text = new StringBuilder("interval 0.001\n");
			for (int i = 0; i < volts.Length; i++)
				text.Append(volts[i].ToString("R", CultureInfo.InvariantCulture)).Append(' ')
					.Append(amps[i].ToString("R", CultureInfo.InvariantCulture)).Append('\n');
			File.WriteAllText(input, text.ToString());
			Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", input);
		}

		public void Dispose()
		{
			Environment.SetEnvironmentVariable("VELBEBEX_SCOPE_INPUT", null);
			File.Delete(input);
		}

		private static PS4000A OpenScope()
		{
			var device = new PS4000A();
			var result = device.BeginOpen();
			var watch = Stopwatch.StartNew();
			while (!result.IsCompleted && watch.Elapsed < TimeSpan.FromSeconds(20))
				Thread.Sleep(20);
			device.EndOpen(result);
			Assert.Equal(DeviceStates.Open, device.State);
			return device;
		}

		[Fact]
		public void StartStreamsTheDischargeCaptureAndStopCancelsIt()
		{
			PS4000A scope = OpenScope();
			try
			{
				using (var view = new View())
				{
					var capture = new RealtimeCaptureController(view, scope);
					capture.StartCapture();

					// Start pressed on a 12 V system (BatteryTestForm.OnButtonStartClick).
					capture.SetMinimumLevel(12 * 1.084);

					Assert.True(capture.IsRunning);
					Assert.Equal(DeviceStates.Running, scope.State);
					Assert.Equal(CaptureModes.Streaming, scope.CaptureMode);
					Assert.Equal((true, true), view.Running[view.Running.Count - 1]);

					// Stop pressed while waiting for the crank.
					capture.ResetCapture();

					Assert.False(capture.IsRunning);
					Assert.Equal((false, true), view.Running[view.Running.Count - 1]);
					Assert.Contains("Interrupted by user", view.Messages);
				}
			}
			finally
			{
				scope.Close();
			}
		}

		/// <summary> What the form shows, recorded (the IAnalyserView side of BatteryTestForm). </summary>
		private sealed class View : Form, IAnalyserView
		{
			public readonly List<(bool, bool)> Running = new List<(bool, bool)>();
			public readonly List<string> Messages = new List<string>();

			public int StartIndex => 0;
			public int EndIndex => 0;
			public int MinIndex => 0;
			public int MaxIndex => 0;
			public void RunningChanged(bool running, bool trigger) => Running.Add((running, trigger));
			public void ClearResult() { }
			public void CaptureComplete() { }
			public new void OnMessage(object sender, MessageEventArgs e) => Messages.Add(e.Message);
			public void SetRealtimeValues(string vBat, string iBat) { }
			public void UpdateSignalView(Signal1 vBat, Signal1 iBat, Signal1[] vIGN) { }
			public void ClearSignalView() { }
		}
	}
}
