using System;
using System.Linq;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Automotive.DSP;
using Velbebex.Automotive.DSP.Resample;
using Velbebex.Automotive.DSP.Spectrum;
using Xunit;
using FrequencyMeasurement = Velbebex.Automotive.Signal_Measurements.Frequency;

namespace Velbebex.Automotive.Tests
{
    /// <summary>
    /// The DSP functions the plug-ins call, on signals made here, with the maths services
    /// registered as MelnoZa's Bootstrap registers them.
    /// </summary>
    public class DspTests
    {
        public DspTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
        }

        private static SignalF Sine(double frequency, double amplitude, int samples, double sampleInterval)
        {
            var signal = new SignalF(samples, sampleInterval);
            for (int i = 0; i < samples; i++)
            {
                signal.Data[i] = (float)(amplitude * Math.Sin(2 * Math.PI * frequency * i * sampleInterval));
            }
            signal.UnitX = StaticUnits.Time;
            signal.Invalidate();
            return signal;
        }

        [Fact]
        public void CrossingsOfASquareWaveAreItsEdges()
        {
            // 0 V / 5 V square wave: 50 samples high, then 50 low, three periods.
            var signal = new SignalF(300, 1e-3);
            for (int i = 0; i < signal.Length; i++)
            {
                signal.Data[i] = (i / 50) % 2 == 0 ? 5f : 0f;
            }
            signal.Invalidate();

            // Falling edges are positive indices, rising edges negative.
            Assert.Equal(new[] { 50, -100, 150, -200, 250 }, CrossingPoints.Crossings(signal));
        }

        [Fact]
        public void FrequencyOfASineGivesTheRpmOfAnOpticalPickup()
        {
            // 25 Hz at 10 kHz for 0.2 s, as a pickup with two marks per revolution at 750 rpm.
            var signal = Sine(25, 2.0, 2000, 1e-4);

            double frequency = FrequencyMeasurement.Measurement(signal);

            Assert.Equal(25.0, frequency, 1);
            // 016's TachController: rpm = 60 * frequency / pulses per revolution.
            Assert.Equal(750.0, 60 * frequency / 2, 0);
            Assert.Equal(1500, ProcessingFunctions.FrequencyToRPM(frequency));
        }

        [Fact]
        public void FlatSignalHasNoCrossingsAndMeasuresZero()
        {
            var flat = new SignalF(100, 1e-3);
            for (int i = 0; i < flat.Length; i++) flat.Data[i] = 1.5f;
            flat.Invalidate();

            Assert.Empty(CrossingPoints.Crossings(flat));
            Assert.Equal(0.0, FrequencyMeasurement.Measurement(flat));
        }

        [Fact]
        public void StatisticsOfAKnownSeries()
        {
            float[] data = { 2, 4, 4, 4, 5, 5, 7, 9 };

            Assert.Equal(5f, StatsClass.CalculateMean(data, 0, data.Length), 5);
            // The sample standard deviation: sqrt(32 / 7).
            Assert.Equal(Math.Sqrt(32.0 / 7.0), StatsClass.CalculateSD(data, 0, data.Length), 4);
            // From index 4 on: 5, 5, 7, 9.
            var range = StatsClass.MinMax(data, 4);
            Assert.Equal(5.0, range.Low);
            Assert.Equal(9.0, range.High);
            Assert.Equal(new float[] { 2, 0, 0, 1, 0, 2, 2 }, SharedFunctions.ArrayDelta(data.Select(v => (double)v).ToArray()));
        }

        [Fact]
        public void CrossingPointCalculatorFindsTheEdgesOfASignalAroundZero()
        {
            // -2 V / +2 V square wave: the threshold is the midpoint, 0 V.
            var data = Enumerable.Range(0, 300).Select(i => (i / 50) % 2 == 0 ? 2f : -2f).ToArray();

            Assert.Equal(new[] { 50, 100, 150, 200, 250 }, new CrossingPointCalculator(data).CrossingPointsAbsolute());
        }

        [Fact]
        public void LinearResampleKeepsTheEndSamplesWhenUpsampling()
        {
            Assert.Equal(new float[] { 0, 0.5f, 1, 1.5f, 2, 2.5f, 3, 3 }, LinearResample.Resample(new float[] { 0, 1, 2, 3 }, 8));
        }

        [Fact]
        public void MinMaxOfASpanStartingAfterTheFirstSample()
        {
            float[] data = { 2, 4, 4, 4, 5, 5, 7, 9 };

            // Indices 2 to 4: 4, 4, 5.
            StatsClass.MinMax(data, out float min, out float max, 2, 5);
            Assert.Equal(4f, min);
            Assert.Equal(5f, max);
            // Windows of two from index 4: (5, 5) and (7, 9), each as max then min.
            Assert.Equal(new short[] { 5, 5, 9, 7 }, MinMaxAlgorithm.MinMaxData(data.Select(v => (short)v).ToArray(), 4, 8, 2));
        }

        [Fact]
        public void VectorScaledByANegativeNumberPointsTheOtherWay()
        {
            var scaled = Vector.CartesianVector(2, 0) * -1.5;

            Assert.Equal(3.0, scaled.Magnitude, 9);
            Assert.Equal(-3.0, scaled.X, 9);
            Assert.Equal(-1.0, scaled.Normalize().X, 9);
        }

        [Fact]
        public void FftUnitFindsTheSineAtItsFrequencyAsRms()
        {
            // 100 Hz, amplitude 1, sampled at 1024 Hz: exactly 100 cycles in 1024 samples.
            var signal = Sine(100, 1.0, 1024, 1.0 / 1024);

            var spectrum = new FFTUnit(1024).ForwardTransform2(signal, (int)WindowType.Hann, FrequencyBase.Instance);

            int peak = Array.IndexOf(spectrum.Data, spectrum.Data.Max());
            Assert.Equal(100.0, peak * spectrum.ScaleX, 6);
            // The Hann window's loss is restored, so the peak reads the sine's RMS value.
            Assert.Equal(1 / Math.Sqrt(2), spectrum.Data[peak], 2);
        }

        [Fact]
        public void SpectrumIsMappedOntoEngineOrders()
        {
            // A 1 Hz wide spectrum with a single line at 50 Hz; at 3000 rpm that is order 1.
            var spectrum = new SignalF(200, 1.0);
            spectrum.Data[50] = 1f;
            spectrum.Invalidate();

            var orders = SpectrumRPMAccumulator.Process(spectrum, 3000f, 4, new SIUnitBase());

            int peak = Array.IndexOf(orders.Data, orders.Data.Max());
            Assert.Equal(1.0, peak * orders.ScaleX, 2);
        }

        [Fact]
        public void SoundPressureFromMicrophoneVolts()
        {
            // 45 mV per pascal: 1 Pa is 94 dB SPL (re 20 µPa).
            Assert.Equal(2.0, SoundPressureConverter.TransformToPascal(0.09), 9);
            Assert.Equal(93.98, SoundPressureConverter.TransformToDecibels(0.045), 2);
        }

        [Fact]
        public void AccelerationUnitsConvertThroughG()
        {
            Assert.Equal(10.0, AccelerationUnitConverter.ConvertVoltageToGForce(1.0, 0.1).Value, 9);
            Assert.Equal(0.1, GForceDecibelBase.Instance.ConvertToAccelerationInG(20), 9);
            Assert.Equal(19.6133, SiAccelerationBase.Instance.ConvertFromAccelerationInG(2), 4);
            Assert.True(SiAccelerationBase.Instance.IsAcceleration());
            Assert.False(Decibel.DecibelABase.Instance.IsAcceleration());
            Assert.Throws<Exception>(() => Decibel.DecibelABase.Instance.ConvertToAccelerationInG(1));

            // A spectrum in volts from a 100 mV/g accelerometer becomes dB re 0.01 g.
            var spectrum = new SignalF(2, 1.0);
            spectrum.Data[0] = 0.001f;
            spectrum.Data[1] = 0.01f;
            AccelerationUnitConverter.ConvertVoltageToDecibelsGForce(spectrum, 0.1);
            Assert.Equal(0.0, spectrum.Data[0], 3);
            Assert.Equal(20.0, spectrum.Data[1], 3);
        }
    }
}
