using System;
using System.Linq;
using BrivaVik.Signals;
using BrivaVik.Units;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.DataTypes;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VibrationSettings;
using BrivaVik.Ranges;
using NoiseVibrationHarshness.Gui.FrequencyTracker.Controls.FFTLineGraph;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP.Spectrum;
using Xunit;

namespace NoiseVibrationHarshness.Tests
{
    /// <summary>
    /// The analysis of an accelerometer signal with a known vibration order: its spectrum, the
    /// order markers on the FFT graph and the bar-graph report rows that name the source.
    /// </summary>
    public class AnalysisSpectrumTests
    {
        public AnalysisSpectrumTests()
        {
            AnalysisServices.Register();
        }

        /// <summary>2.1 s (the default scan time) at 10 kHz of the given sines.</summary>
        internal static SignalF Accelerometer(params (double Hz, double G)[] sines)
        {
            var signal = new SignalF(new float[21000]) { ScaleX = 1e-4, UnitX = StaticUnits.Time };
            for (int i = 0; i < signal.Data.Length; i++)
            {
                signal.Data[i] = (float)sines.Sum(s => s.G * Math.Sin(2 * Math.PI * s.Hz * i * 1e-4));
            }
            signal.Invalidate();
            return signal;
        }

        [Fact]
        public void SecondEngineOrderIsFoundAndNamedAtItsRpm()
        {
            // 3000 rpm: the second engine order of a four-cylinder engine is 100 Hz; 37 Hz is a
            // source the vehicle does not explain.
            var controller = new VibrationController { Powertrain = new Powertrain(new TireCorrectionFactorsLookup(1.03)) };
            foreach (var order in new[] { 1f, 2f })
            {
                controller.AllVibrations().First(v => v.Type == VibrationType.EngineSpeed && v.Order == order).Enabled = true;
            }
            var fft = new AnalyserFFT(new FFTUnit(32768), WindowType.Hann, new FrequencyValue(200, FrequencyUnitFactory.Create('f')));

            SignalF spectrum = fft.Process(Accelerometer((100, 1.0), (37, 0.6)));
            var markers = Analyser.CalculateMarkerPoints(controller, 3000, 0, 1);
            var rows = Analyser.CreateReportData(3000, 0, 1, controller, spectrum);

            // Markers sit at each enabled order's frequency.
            Assert.Equal(new[] { ("E1", 50f), ("E2", 100f) }, markers.Select(m => (m.TagId, m.Frequency)).OrderBy(m => m.Item2));
            // The report names the engine order that carries the energy; the 37 Hz peak is the
            // largest unknown.
            var engine = rows.Where(r => r.ID.Known).ToArray();
            Assert.Equal(new[] { "Engine (1)", "Engine (2)" }, engine.Select(r => r.Name));
            Assert.Equal(100.0, engine[1].Freq, 0);
            Assert.True(engine[1].ScaledAmplitude > 0.5 && engine[0].ScaledAmplitude < 0.01);
            var unknown = rows.Where(r => !r.ID.Known).OrderByDescending(r => r.ScaledAmplitude).First();
            Assert.StartsWith("Unknown", unknown.Name);
            Assert.Equal(37.0, unknown.Freq, 0);
            // An unknown peak closer than 1 Hz to an order is not reported as unknown.
            Assert.DoesNotContain(rows.Where(r => !r.ID.Known), r => Math.Abs(r.Freq - 100) < 1);
        }

        [Fact]
        public void HarmonicMarkerOnTheFirstOrderMarksItsHarmonicsWithinTheGraphInRpm()
        {
            // A harmonic marker placed on the 50 Hz first order, with the options' default count of 5,
            // on an FFT graph showing 0 to 12000 rpm: the fifth harmonic (15000 rpm) is off the graph.
            var settings = new NoiseVibrationHarshness.VibrationSettings.VibrationSettings(new AftermarketFeatures());
            var marker = new HarmonicMarker { Active = true, Value = 50, DisplayHarmonics = settings.AdvancedOptions.HarmonicMarkerCount };

            var harmonics = marker.ActiveHarmonicsOnAxis(Tuple.Create(new RangeD(0, 12000), (UnitBase)FrequencyRpm.Instance));

            Assert.Equal(new[] { (1, 3000.0), (2, 6000.0), (3, 9000.0), (4, 12000.0) }, harmonics.Select(h => (h.Item1, Math.Round(h.Item2, 6))));
            marker.Active = false;
            Assert.Empty(marker.ActiveHarmonicsOnAxis(Tuple.Create(new RangeD(0, 12000), (UnitBase)FrequencyRpm.Instance)));
        }
    }
}
