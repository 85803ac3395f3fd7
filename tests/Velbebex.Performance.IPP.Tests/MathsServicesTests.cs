/*
 * Exercises the maths services exactly as the program resolves them from the container that the
 * Bootstrap registration fills. A sine generator with a whole number of cycles per block feeds the
 * FFT tests, which read the spectrum peak through the magnitude service and then transform back
 * from pinned memory. FIR designs are judged by the amplitude of their settled output, and the
 * float FIR states are compared with the double one across two consecutive runs. The remaining
 * tests pin down levels, statistics, windows, downsampling, convolution, the decibel and
 * vector-sum chains, and which failures throw.
 */
using System;
using System.Runtime.InteropServices;
using NorleFen.Performance;
using Velbebex;
using Velbebex.Performance.IPP;
using Velbebex.Performance.IPP.Array;
using Velbebex.Performance.IPP.Convert;
using Velbebex.Performance.IPP.Filters;
using Velbebex.Performance.IPP.Filters.States;
using Velbebex.Performance.IPP.Levels;
using Velbebex.Performance.IPP.Maths;
using Xunit;

namespace Velbebex.Performance.IPP.Tests
{
    /// <summary>
    /// The maths services as the program reaches them: registered the way MelnoZa's Bootstrap
    /// registers them, resolved through SimpleIoC, running on the native library stand-in.
    /// </summary>
    public class MathsServicesTests
    {
        /// <summary>
        /// A static constructor runs once before the class is first used, so every test resolves
        /// from the same registrations.
        /// </summary>
        static MathsServicesTests()
        {
            MelnoZa.Bootstrap.RegisterTypes();
        }

        private static T Resolve<T>() => SimpleIoC.Current.Resolve<T>();

        /// <summary>
        /// Each sample is offset + amplitude·sin(2π·cyclesPerSample·i); with cyclesPerSample =
        /// bin/n the block holds exactly bin whole cycles, so the energy lands in one FFT bin.
        /// </summary>
        private static double[] Sine(int n, double amplitude, double cyclesPerSample, double offset = 0)
        {
            var x = new double[n];
            for (int i = 0; i < n; i++)
                x[i] = offset + amplitude * Math.Sin(2 * Math.PI * cyclesPerSample * i);
            return x;
        }

        private static float[] ToFloat(double[] x) => System.Array.ConvertAll(x, v => (float)v);

        [Fact]
        public void Fft64_SinePeaksAtItsBinWithHalfItsAmplitude_AndInvertsBack()
        {
            // Order 8 gives n = 256 samples, and bin 19 means 19 full cycles of a sine of
            // amplitude 3 on a 0.5 offset.
            const int order = 8, n = 1 << order, bin = 19;
            double[] x = Sine(n, 3.0, (double)bin / n, offset: 0.5);

            using (var fft = Resolve<IFFT64State>())
            {
                fft.Alloc(order);
                // The buffer has room for more than the n/2 + 1 = 129 bins, from DC to Nyquist,
                // that a real input of 256 samples produces.
                var spectrum = new Ipp64fc[n / 2 + 2];
                fft.Forward(x, spectrum);

                var magnitude = new double[n / 2];
                ((IMathsComplex)Resolve<IMaths>()).Magnitude(spectrum, magnitude, magnitude.Length);
                // DC reads back the 0.5 offset and bin 19 reads 1.5, half the amplitude of 3, so
                // the forward transform divides by n and a real sine splits its amplitude between
                // the positive and negative frequencies.
                Assert.Equal(0.5, magnitude[0], 9);
                Assert.Equal(1.5, magnitude[bin], 9);
                for (int k = 1; k < n / 2; k++)
                    if (k != bin)
                        Assert.True(magnitude[k] < 1e-9, "bin " + k + " holds " + magnitude[k]);

                var back = new double[n];
                // Inverse takes a raw address, so the array is pinned to keep the garbage
                // collector from moving it, and the finally block frees the handle even if Inverse
                // throws.
                GCHandle pinned = GCHandle.Alloc(spectrum, GCHandleType.Pinned);
                try
                {
                    fft.Inverse(pinned.AddrOfPinnedObject(), back);
                }
                finally
                {
                    pinned.Free();
                }
                for (int i = 0; i < n; i++)
                    Assert.Equal(x[i], back[i], 9);
            }
        }

        [Fact]
        public void Fft32_SinePeaksAtItsBinWithHalfItsAmplitude_AndInvertsBack()
        {
            // Order 10 gives n = 1024; amplitude 2 at bin 100 should peak at 1.0.
            const int order = 10, n = 1 << order, bin = 100;
            float[] x = ToFloat(Sine(n, 2.0, (double)bin / n));

            using (var fft = Resolve<IFFT32State>())
            {
                fft.Alloc(order);
                var spectrum = new Ipp32fc[n / 2 + 1];
                fft.Forward(x, spectrum);

                var magnitude = new float[n / 2];
                ((IMathsComplex)Resolve<IMaths>()).Magnitude(spectrum, magnitude, magnitude.Length);
                // MaxIndex over the whole magnitude array returns the peak's index and hands back
                // its value through the out parameter.
                Assert.Equal(bin, Resolve<ILevels>().MaxIndex(0, magnitude.Length, magnitude, out float peak));
                Assert.Equal(1.0f, peak, 4);

                var back = new float[n];
                GCHandle pinned = GCHandle.Alloc(spectrum, GCHandleType.Pinned);
                try
                {
                    fft.Inverse(pinned.AddrOfPinnedObject(), back);
                }
                finally
                {
                    pinned.Free();
                }
                for (int i = 0; i < n; i++)
                    Assert.Equal(x[i], back[i], 4);
            }
        }

        public enum Design { Lowpass, Highpass, Bandpass, Bandstop }

        /// <summary>
        /// Cutoffs are in cycles per sample, the same unit as the test tones, so a lowpass at 0.1
        /// should pass 0.02 and stop 0.3.
        /// </summary>
        private static double[] DesignTaps(Design design, int tapCount)
        {
            var taps = new double[tapCount];
            var filters = Resolve<IFilters>();
            switch (design)
            {
                case Design.Lowpass:
                    filters.FIRGenLowpass(0.1, taps, WindowType.Hamming, true);
                    break;
                case Design.Highpass:
                    filters.FIRGenHighpass(0.1, taps, WindowType.Hamming, true);
                    break;
                case Design.Bandpass:
                    filters.FIRGenBandpass(0.15, 0.25, taps, WindowType.Blackman, true);
                    break;
                default:
                    filters.FIRGenBandstop(0.15, 0.25, taps, WindowType.Blackman, true);
                    break;
            }
            return taps;
        }

        /// <summary>Amplitude of the output once the filter has settled (from its RMS).</summary>
        private static double SettledAmplitude(double[] taps, double cyclesPerSample)
        {
            // The first taps.Length outputs are skipped while the delay line fills. A sine's RMS
            // is amplitude/√2, so the amplitude is √(2·mean square); a unit sine passed unchanged
            // has mean square 0.5 and gives 1.
            const int n = 2000;
            double[] x = Sine(n, 1.0, cyclesPerSample);
            var y = new double[n];
            using (var fir = Resolve<IFIR64State>())
            {
                fir.Alloc(taps);
                fir.Run(x, y);
            }
            double sumOfSquares = 0;
            for (int i = taps.Length; i < n; i++)
                sumOfSquares += y[i] * y[i];
            return Math.Sqrt(2 * sumOfSquares / (n - taps.Length));
        }

        [Theory]
        [InlineData(Design.Lowpass, 0.02, 0.3)]
        [InlineData(Design.Highpass, 0.3, 0.02)]
        [InlineData(Design.Bandpass, 0.2, 0.05)]
        [InlineData(Design.Bandstop, 0.05, 0.2)]
        public void DesignedFilter_PassesItsBand_AndAttenuatesTheOther(Design design, double passTone, double stopTone)
        {
            // 101 taps give a transition narrow enough for each tone pair to sit clearly in the
            // passband and the stopband.
            double[] taps = DesignTaps(design, 101);

            // The pass tone must come through within 2% and the stop tone fall below 1%.
            Assert.InRange(SettledAmplitude(taps, passTone), 0.98, 1.02);
            Assert.True(SettledAmplitude(taps, stopTone) < 0.01);
        }

        [Fact]
        public void FloatFilters_MatchTheDoubleFilter_AndCarryTheirDelayLineBetweenRuns()
        {
            double[] taps = DesignTaps(Design.Lowpass, 31);
            double[] x = Sine(400, 1.0, 0.03);
            var expected = new double[x.Length];
            using (var fir = Resolve<IFIR64State>())
            {
                fir.Alloc(taps);
                fir.Run(x, expected);
            }

            // The 400-sample input is split into two halves so that each float state sees it in
            // two runs.
            float[] xf = ToFloat(x), first = new float[200], second = new float[200];
            float[] half1 = new float[200], half2 = new float[200];
            System.Array.Copy(xf, 0, half1, 0, 200);
            System.Array.Copy(xf, 200, half2, 0, 200);

            using (var fir32 = Resolve<IFIR32State>())
            using (var fir6432 = Resolve<IFIR6432State>())
            {
                fir32.Alloc(System.Array.ConvertAll(taps, v => (float)v));
                fir6432.Alloc(taps);
                // Each state keeps its own delay line, so fir6432 starts from rest even after
                // fir32 has run both halves. The second half matches expected[200 + i] only if the
                // tail of the first half was carried over.
                foreach (var run in new Action<float[], float[]>[] { fir32.Run, fir6432.Run })
                {
                    run(half1, first);
                    run(half2, second);
                    for (int i = 0; i < 200; i++)
                    {
                        Assert.Equal(expected[i], first[i], 4);
                        Assert.Equal(expected[200 + i], second[i], 4);
                    }
                }

                // A cleared delay line makes the next run start from rest again.
                fir32.SetDelayLine(new float[taps.Length]);
                // Without the cleared delay line the first output would still carry the tail of
                // the second half.
                fir32.Run(half1, first);
                Assert.Equal(expected[0], first[0], 4);
            }
        }

        [Fact]
        public void Levels_And_Statistics_OnKnownArrays()
        {
            var levels = Resolve<ILevels>();
            var maths = Resolve<IMaths>();
            float[] data = { 2, -3, 7, 7, 4, -1, 5, 0 };

            levels.MinMax(data, out float min, out float max);
            Assert.Equal(-3f, min);
            Assert.Equal(7f, max);

            // The index is into the whole array, and the first of equal maxima wins.
            Assert.Equal(6, levels.MaxIndex(4, 4, data, out float rangeMax));
            // Elements 4 to 7 are 4, -1, 5, 0, so the maximum 5 is reported at its index 6 in the
            // whole array.
            Assert.Equal(5f, rangeMax);
            // The value 7 sits at indices 2 and 3, and index 2 is returned.
            Assert.Equal(2, levels.MaxIndex(0, data.Length, data, out _));
            Assert.Equal(5f, levels.Max(4, 4, data));

            short lo = 0, hi = 0;
            // Start 1 and count 3 cover -4, 6, 1, so the 9 and the -20 at either end are ignored.
            levels.MinMax(1, 3, new short[] { 9, -4, 6, 1, -20 }, ref lo, ref hi);
            Assert.Equal((short)-4, lo);
            Assert.Equal((short)6, hi);

            float[] values = { 2, 4, 4, 4, 5, 5, 7, 9 };
            // The eight values sum to 40, giving 5; Mean(1, 3) covers the three 4s and gives 4.
            Assert.Equal(5f, maths.Mean(0, values.Length, values), 5);
            Assert.Equal(4f, maths.Mean(1, 3, values), 5);
            // Sample standard deviation (n - 1): sum of squares 32 over 7.
            Assert.Equal((float)Math.Sqrt(32.0 / 7), maths.StandardDeviation(values), 5);
            // The range 1 to 3 holds three equal values, so the deviation is zero.
            Assert.Equal(0f, maths.StandardDeviation(1, 3, values, true), 5);
        }

        [Theory]
        [InlineData("Hann", 0.0, 0.5)]
        [InlineData("Hamming", 0.08, 0.54)]
        [InlineData("Bartlett", 0.0, 0.5)]
        [InlineData("BlackmanStd", 0.0, 0.34)]
        public void Window_IsSymmetric_WithItsEndValue_AndOneInTheMiddle(string window, double end, double atAQuarter)
        {
            var w = new float[9];
            // Filling with ones first means the window call leaves the bare window coefficients in
            // the array.
            Resolve<IArray>().Set(0, w.Length, w, 1);
            var windows = Resolve<IWindows>();
            // The method is looked up by name, so a test name with no matching Window method makes
            // GetMethod return null and Invoke throw.
            typeof(IWindows).GetMethod("Window" + window).Invoke(windows, new object[] { w });

            Assert.Equal(end, w[0], 5);
            Assert.Equal(1.0, w[4], 5);
            // Index 2 of 9 is a quarter of the way along: Hann gives 0.5 − 0.5·cos(π/2) = 0.5,
            // Hamming 0.54 − 0.46·0 = 0.54 with ends 0.54 − 0.46 = 0.08, Bartlett 2/4 = 0.5, and
            // Blackman 0.42 − 0 + 0.08·cos(π) = 0.34.
            Assert.Equal(atAQuarter, w[2], 5);
            for (int i = 0; i < w.Length; i++)
                Assert.Equal(w[i], w[w.Length - 1 - i], 6);
        }

        [Fact]
        public void SampleDown_KeepsEveryNth_And_SignChangesAreCounted()
        {
            float[] data = { 0, 1, 2, 3, 4, 5, 6, 7, 8, 9 };
            // A factor of 3 keeps indices 0, 3, 6 and 9.
            Assert.Equal(new float[] { 0, 3, 6, 9 }, Resolve<ILevels>().DownSample(data, 3));

            // Zero counts as positive: 1 → -1 → 0 → 2 → -2 changes sign three times.
            Resolve<ILevels>().ZeroCrossingIppZCR(new float[] { 1, -1, 0, 2, -2, 5 }, 5, out float count);
            Assert.Equal(3f, count);
        }

        [Fact]
        public void ConvBiased_WithMinusOneOne_GivesTheNegatedFirstDifference()
        {
            // The output is the same length as the input: each element is the previous input minus
            // the current one, with zero before the start, e.g. 1 − 4 = -3.
            float[] result = Resolve<IFilters>().ConvBiased(new float[] { 1, 4, 9, 16 }, new float[] { -1, 1 }, 0);
            Assert.Equal(new float[] { -1, -3, -5, -7 }, result);
        }

        [Fact]
        public void DecibelAndVectorSumChains_AsTheAnalysersUseThem()
        {
            var maths = Resolve<IMaths>();
            float[] spectrum = { 0.002f, 0.02f, 0.2f };
            // Dividing by the 0.002 reference gives 1, 10, 100; log10 gives 0, 1, 2; multiplying
            // by 20 gives decibels of 0, 20, 40. The rounding absorbs float error.
            maths.MultiplyConstant(spectrum, 1 / 0.002f);
            maths.Log10(spectrum);
            maths.MultiplyConstant(spectrum, 20);
            Assert.Equal(new[] { 0f, 20f, 40f }, System.Array.ConvertAll(spectrum, v => (float)Math.Round(v, 4)));

            float[] x = { 3, -6 }, y = { 4, 8 }, sum = new float[2];
            var array = Resolve<IMathsArray>();
            // Each channel is squared in place and added into sum, giving 9 + 16 = 25 and 36 + 64
            // = 100, whose roots are 5 and 10.
            foreach (var channel in new[] { x, y })
            {
                array.Square(0, channel.Length, channel);
                array.Add(channel, sum);
            }
            array.SquareRoot(sum, out float[] root);
            Assert.Equal(new float[] { 5, 10 }, root);

            array.Abs(new float[] { -2.5f, 1 }, out float[] abs);
            Assert.Equal(new float[] { 2.5f, 1 }, abs);
        }

        [Fact]
        public void ErrorStatus_Throws_ButTheLogOfZeroWarningDoesNot()
        {
            // Dividing by zero surfaces the native error status on the exception.
            var ex = Assert.Throws<IppException>(() => Resolve<IMathsConstant>().DivideByConstant(new float[] { 1 }, 0));
            Assert.Equal(IntelIpp.IppStatus.ippStsDivByZeroErr, ex.StatusCode);

            Assert.Throws<IppException>(() => Resolve<IMaths>().StandardDeviation(new float[] { 1 }));
            Assert.Throws<IppException>(() => Resolve<ILevels>().DownSample(new float[] { 1, 2 }, 0));
            // A start of 2 with a count of 8 runs past the end of the eight-element array and is
            // rejected as an argument error, not as an IppException.
            Assert.Throws<ArgumentOutOfRangeException>(() =>
                Resolve<ILevels>().MinMax(2, 8, new float[8], out float _, out float _));

            var zero = new float[] { 0, 100 };
            // Log10 of zero comes back as negative infinity without throwing, and the other
            // elements are still computed: log10(100) = 2.
            Resolve<IMaths>().Log10(zero);
            Assert.True(float.IsNegativeInfinity(zero[0]));
            Assert.Equal(2f, zero[1]);
        }
    }
}
