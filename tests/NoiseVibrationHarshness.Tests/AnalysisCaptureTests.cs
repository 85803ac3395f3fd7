using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using NoiseVibrationHarshness.CaptureController;
using Velbebex.Devices;
using BrivaVik.Signals;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using TorleLia.BrivaVik.Core.Units;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// Capture into the signal history as the plug-in's data handler feeds it (one accelerometer
    /// channel, engine speed from the tach controller), markers, stop and reset.
    /// </summary>
    public class AnalysisCaptureTests
    {
        [Fact]
        public void CaptureRecordsSignalRpmAndMarkersUntilStoppedAndResetEmptiesIt()
        {
            AnalysisServices.Register();
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures());
            settings.NvhHardwareConfiguration.SetDefaultConfiguration();
            var powertrain = new Powertrain(new TireCorrectionFactorsLookup(1.03));
            var tach = new TachController(powertrain, null, settings)
            {
                RoadSpeedCalculator = new RoadSpeedCalculator(new VibrationController { Powertrain = powertrain })
            };
            tach.SetStaticRpm(3000);
            var history = new NoiseVibrationHarshness.SignalHistory.SignalHistory(settings, tach, RoadSpeedUnits.Kph, null);
            bool capturing = true;
            history.SetIsCapturing(() => capturing);
            int position = settings.ChannelConfig.GetChannelIndex(
                settings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation()).Single().ToString()[0]);

            // 1 s of the second engine order (100 Hz at 3000 rpm) in 0.1 s blocks at 10 kHz.
            void Block(int n)
            {
                var block = new SignalS(1000, 1e-4, 1.0);
                for (int i = 0; i < 1000; i++) block.Data[i] = (short)(8000 * Math.Sin(2 * Math.PI * 100 * (n * 1000 + i) * 1e-4));
                block.Invalidate();
                history.Concatenate(block, position);
                tach.Update(null);
            }
            for (int n = 0; n < 10; n++)
            {
                Block(n);
                if (n == 3 || n == 7) history.RecordMarker();
            }

            Assert.Equal(1.0, history.RangeX.High, 2);
            Assert.Equal(10, history.Rpm.Count);
            Assert.All(history.Rpm, p => Assert.Equal(3000, p.Y));
            Assert.Equal(new[] { 0.4, 0.8 }, history.SignalMarkers.Select(m => Math.Round(m.Start, 2)));
            // A second marker at the same time is refused.
            Assert.Null(history.RecordMarker(history.SignalMarkers.First().Start));
            var section = history.SubSignalSectionAtTime(0.2, 0.5, true, out _, out _);
            Assert.InRange(section.Where(s => s != null).Single().Length, 4990, 5010);

            // Stopped: data may still arrive, but no engine speed is recorded.
            capturing = false;
            tach.Update(null);
            Assert.Equal(10, history.Rpm.Count);

            // Reset: an empty history with the same settings.
            var reset = history.CloneEmpty(settings);
            Assert.Empty(reset.SignalMarkers);
            Assert.Empty(reset.Rpm);
            Assert.False(reset.SignalActive);
        }

        /// <summary>
        /// 015's test converter (the plug-in's own stand-in when no scope is attached) playing back
        /// 0.1 s blocks of the second engine order on channel B; channel A stays empty.
        /// </summary>
        private sealed class AccelerometerConverter : Mock4000A
        {
            private int block;
            public int Starts, Stops;
            public bool Fail;

            public AccelerometerConverter() : base(4, OemType.Png) { }

            public override void Start() => Starts++;

            public override void Stop() => Stops++;

            public override Signal[] GetData()
            {
                if (Fail) throw new Velbebex.ConverterException("unplugged");
                var data = new SignalS(1000, 1e-4, 1.0);
                for (int i = 0; i < 1000; i++) data.Data[i] = (short)(8000 * Math.Sin(2 * Math.PI * 100 * (block * 1000 + i) * 1e-4));
                data.Invalidate();
                block++;
                return new Signal[] { null, data, null, null };
            }
        }

        [Fact]
        public void CaptureControlDeliversFramesOnlyWhileRunningAndStopsOnAConverterError()
        {
            var frames = new List<Signal[]>();
            var converter = new AccelerometerConverter();
            using (var capture = new CaptureControl(signals => { if (signals != null) lock (frames) frames.Add(signals); }))
            {
                capture.Converter = converter;
                capture.UpdateVibrationChannels(new[] { 1 });

                // Start returns once the capture thread has started the converter.
                capture.Start();
                Assert.Equal(1, converter.Starts);
                SpinWait.SpinUntil(() => { lock (frames) return frames.Count >= 3; }, 5000);
                capture.Stop();
                Assert.Equal(1, converter.Stops);
                int delivered;
                lock (frames) delivered = frames.Count;
                Thread.Sleep(200);
                lock (frames)
                {
                    Assert.Equal(delivered, frames.Count);
                    // Frames hold every channel; the empty ones as empty signals.
                    Assert.All(frames, f => Assert.Equal(new[] { 0, 1000, 0, 0 }, f.Select(c => c.Length)));
                }

                // A frame is held back while a chosen vibration channel has no data.
                capture.UpdateVibrationChannels(new[] { 0, 1 });
                capture.Start();
                Thread.Sleep(200);
                lock (frames) Assert.Equal(delivered, frames.Count);

                // A converter error stops the converter and the capture.
                converter.Fail = true;
                SpinWait.SpinUntil(() => converter.Stops == 2, 5000);
                Assert.Equal(2, converter.Stops);
                converter.Fail = false;
                Thread.Sleep(200);
                lock (frames) Assert.Equal(delivered, frames.Count);
            }
        }

        [Fact]
        public void CaptureControlReturnsFromStartAndStopWithNoConverterAndStartsNoConverterSetLater()
        {
            var converter = new AccelerometerConverter();
            using (var capture = new CaptureControl(null))
            {
                Assert.True(System.Threading.Tasks.Task.Run(() => { capture.Start(); capture.Stop(); }).Wait(5000));

                // The start asked for with no converter is not carried over to one set later.
                capture.Converter = converter;
                Thread.Sleep(200);
                Assert.Equal(0, converter.Starts);
            }
        }
    }
}
