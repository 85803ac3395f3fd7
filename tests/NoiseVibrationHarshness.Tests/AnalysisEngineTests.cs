/*
 * Checks the vibration analysis on a fixed capture. The constructor fills a signal history with 3
 * s of a 100 Hz sine on the single accelerometer channel and records engine speed at a static 3000
 * rpm with engine orders 1 and 2 enabled. It then builds the analyser cache that both tests query.
 * The first test calls the cache directly over 0.5–2.6 s; the second lets the FFT and order-trace
 * graphs request the same range through Answer, which routes each request to the cache.
 */
using System;
using System.Linq;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using TorleLia.BrivaVik.Core.Units;
using Velbebex.Devices;
using Xunit;
using Request = NoiseVibrationHarshness.VibrationAnalyser.Request;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The analysis engine on a captured history: one accelerometer (the default single-sensor
    /// set-up, on the four-channel layout the plug-in uses without a scope) carrying the second
    /// engine order at a static 3000 rpm, analysed by the cache the graphs request data from.
    /// </summary>
    public class AnalysisEngineTests
    {
        private readonly NoiseVibrationHarshness.VibrationSettings.VibrationSettings settings;
        private readonly TachController tach;
        private readonly VibrationController controller;
        private readonly NoiseVibrationHarshness.SignalHistory.SignalHistory history;
        private readonly VibrationAnalyserCache cache;

        public AnalysisEngineTests()
        {
            AnalysisServices.Register();
            settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures())
            {
                Converter = new Mock4000A(4, OemType.Png)
            };
            settings.NvhHardwareConfiguration.SetDefaultConfiguration();
            var powertrain = new Powertrain(new TireCorrectionFactorsLookup(1.03));
            controller = new VibrationController { Powertrain = powertrain };
            foreach (var order in new[] { 1f, 2f })
            {
                // First throws if the controller has no engine-speed vibration of that order. Only
                // orders 1 and 2 are enabled, and they are the two markers the first test expects.
                controller.AllVibrations().First(v => v.Type == VibrationType.EngineSpeed && v.Order == order).Enabled = true;
            }
            tach = new TachController(powertrain, null, settings) { RoadSpeedCalculator = new RoadSpeedCalculator(controller) };
            tach.SetStaticRpm(3000);
            // First gear: road speed follows the engine speed.
            tach.CurrentGear = 1;

            history = new NoiseVibrationHarshness.SignalHistory.SignalHistory(settings, tach, RoadSpeedUnits.Kph, null);
            history.SetIsCapturing(() => true);
            // Single throws unless the default set-up has exactly one vibration channel. The
            // channel's first character is mapped to its index in the history.
            int position = settings.ChannelConfig.GetChannelIndex(
                settings.ChannelConfig.ConfigurationBehaviour.GetVibrationChannels(new NoValidation()).Single().ToString()[0]);
            // 3 s of 100 Hz in 0.1 s blocks at 10 kHz.
            for (int n = 0; n < 30; n++)
            {
                var block = new SignalS(1000, 1e-4, 1.0);
                // The global sample index n * 1000 + i keeps the phase continuous across blocks.
                // 100 Hz is 2 × 3000 / 60, the second engine order, and the amplitude of 8000 fits
                // a short.
                for (int i = 0; i < 1000; i++) block.Data[i] = (short)(8000 * Math.Sin(2 * Math.PI * 100 * (n * 1000 + i) * 1e-4));
                block.Invalidate();
                history.Concatenate(block, position);
                // Static rpm needs no tach signal; each call records one rpm point per block, 30
                // in all.
                tach.Update(null);
            }
            cache = new VibrationAnalyserCache(controller, settings);
        }

        private void Answer(Request request, NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.DataResultDelegate callback)
        {
            // Adapts the cache to the graphs' callback. The analysis runs synchronously and hands
            // the result back together with its request.
            callback(cache.Analyse(request, history, tach), request);
        }

        [Fact]
        public void AnalysedRangeGivesReportMarkersOrderTracesAndTimeDomainData()
        {
            var results = cache.Analyse(new Request(new RangeD(0.5, 2.6)), history, tach);

            var channel = results.FftResultsForCurrentDisplayMode.Single();
            // 3000 rpm is 50 Hz, so order 1 sits at 50 Hz and order 2 at 100 Hz; the markers are
            // sorted by frequency before comparing.
            Assert.Equal(new[] { ("E1", 50f), ("E2", 100f) }, channel.MarkerPoints.Select(m => (m.TagId, m.Frequency)).OrderBy(m => m.Item2));
            var engine = channel.ReportResults.Where(r => r.ID.Known).ToArray();
            Assert.Equal(new[] { "Engine (1)", "Engine (2)" }, engine.Select(r => r.Name));
            Assert.Equal(100.0, engine[1].Freq, 0);
            // All the signal's energy is at 100 Hz, so order 2 must exceed order 1 more than a
            // thousandfold.
            Assert.True(engine[1].ScaledAmplitude > 1000 * engine[0].ScaledAmplitude);
            Assert.True(channel.ReportResults.All(r => r.ScaledAmplitude <= engine[1].ScaledAmplitude));

            // Order trace against rpm: the energy sits at order 2.
            SignalF rpmTrace = channel.NormalizedRpmDisplay;
            // The index of the peak times ScaleX gives the order at the peak.
            Assert.Equal(2.0, Array.IndexOf(rpmTrace.Data, rpmTrace.Data.Max()) * rpmTrace.ScaleX, 2);
            // Order trace against road speed: in first gear (ratios 1:1) with the default tyre
            // correction of 1.03 the road speed calculator puts the wheels at 3090 rpm, so 100 Hz
            // is wheel order 100 / (3090 / 60).
            SignalF roadSpeedTrace = channel.NormalizedRoadSpeedDisplay;
            // 3090 / 60 = 51.5 Hz, so the peak is expected near 100 / 51.5 ≈ 1.94.
            Assert.Equal(100 / (3000 * 1.03 / 60), Array.IndexOf(roadSpeedTrace.Data, roadSpeedTrace.Data.Max()) * roadSpeedTrace.ScaleX, 2);

            // Time domain: the requested 2.1 s of the accelerometer.
            var timeDomain = results.TimeDomainSignals.Single();
            // 2.6 − 0.5 = 2.1 s at 10 kHz is 21000 samples; the range allows ±10.
            Assert.InRange(timeDomain.Data.Length, 20990, 21010);
            // sin(2π·i/100) reaches 1 at i = 25, so the raw peak is 8000.
            Assert.InRange(timeDomain.Data.RangeY.High, 7900, 8000);
        }

        [Fact]
        public void FftAndOrderTraceGraphsRequestTheirDataAndFitTheirAxes()
        {
            var fft = new FrequencyTrackerItem();
            fft.Reset();
            var orderTrace = new FrequencyOrderTrace(false);
            orderTrace.SetVibrationController(controller);
            orderTrace.SetVibrationSettings(settings);

            foreach (TrackerItemBase graph in new TrackerItemBase[] { fft, orderTrace })
            {
                // RequestData answers synchronously through Answer, so TryGetRanges can read the
                // fitted level axis immediately after.
                Assert.True(graph.RequestData(new RangeD(0.5, 2.6), 0.27f, false, Answer));
                Assert.True(graph.TryGetRanges(out RangeD level, out _));
                Assert.True(level.High > 0);
            }
        }
    }
}
