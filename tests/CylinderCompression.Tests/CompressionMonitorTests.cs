using System.Collections.Generic;
using BrivaVik.Signals;
using Xunit;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// The capture monitor the plug-in's timer feeds with each block from the scope
    /// (CompressionTest.Timer_Tick): battery check, wait for cranking, hold for the capture time.
    /// Its battery check writes the measured Voltage into its status text, which needs the hidden
    /// StaticUnits.Voltage (BUILD.md decision 1); until then it stays at the battery check.
    /// </summary>
    public class CompressionMonitorTests
    {
        private const string VoltageHidden = "Blocked: the battery check formats a Voltage, and Unit.ToString needs StaticUnits.Voltage, a hidden value (PDS.Numbers.e[85]); unverified until it can run.";

        private static List<string> Feed(CompressionMonitor monitor, SignalS capture)
        {
            var states = new List<string>();
            for (double t = 0; t + 0.1 <= capture.RangeX.High && !monitor.IsReady; t += 0.1)
            {
                var block = new SignalS(capture, t, t + 0.1);
                monitor.Load(new Signal[] { block, block.Clone() });
                states.Add(monitor.Name);
            }
            return states;
        }

        [Fact(Skip = VoltageHidden)]
        public void Cranking_IsWaitedFor_ThenHeldForTheCaptureTime()
        {
            var monitor = new CompressionMonitor(6);

            var states = Feed(monitor, Cranking.Voltage(2.0, 8.0, 0.0, new[] { 1.0, 1.0, 0.4, 1.0 }, 250));

            Assert.True(monitor.IsReady);
            int askedToCrank = states.IndexOf("Crank the engine");
            int capturing = states.FindIndex(s => s.StartsWith("Capturing data for"));
            Assert.InRange(askedToCrank, 1, capturing - 1);
            Assert.InRange(monitor.Signals[0].RangeX.Length, 7.0, 7.2);
        }

        [Fact(Skip = VoltageHidden)]
        public void WithoutCranking_ItKeepsAskingForIt()
        {
            var monitor = new CompressionMonitor(6);

            var states = Feed(monitor, Cranking.Voltage(10.0, 0.0, 0.0, new[] { 0.0 }, 250));

            Assert.False(monitor.IsReady);
            Assert.Equal("Crank the engine", states[states.Count - 1]);
        }
    }
}
