using System;
using System.Linq;
using BrivaVik;
using NorleFen.Performance;

namespace Velbebex.GarraRio.Spectrum
{
    /// <summary>
    /// The window a spectrum tapers its samples with.
    /// </summary>
    public enum SpectrumWindowFunction
    {
        Rectangular,
        Hann,
        Hamming,
        Bartlett,
        Blackman
    }

    /// <summary>
    /// A channel's spectrum: the RMS amplitude in each frequency bin, from DC up to half the sampling rate.
    /// </summary>
    public sealed class SpectrumResult
    {
        internal SpectrumResult(double binWidth, double[] magnitudes)
        {
            BinWidth = binWidth;
            Magnitudes = magnitudes;
        }

        /// <summary>Hertz a bin.</summary>
        public double BinWidth { get; }

        /// <summary>The RMS amplitude of each bin, in the channel's unit; bin k is at k × <see cref="BinWidth"/>.</summary>
        public double[] Magnitudes { get; }

        public double FrequencyAt(int bin) => bin * BinWidth;

        /// <summary>The bin with the largest amplitude above DC.</summary>
        public int PeakBin => Enumerable.Range(1, Magnitudes.Length - 1).OrderByDescending(bin => Magnitudes[bin]).FirstOrDefault();
    }

    /// <summary>
    /// Computes spectra with the maths classes the program registers behind the NorleFen.Performance interfaces
    /// (<see cref="IWindows"/> for the window, 021's <see cref="RDFTD"/> over <see cref="IFFT64State"/> for the
    /// transform).
    /// </summary>
    public static class SpectrumCalculator
    {
        /// <summary>
        /// The spectrum of the first 2 × <paramref name="bins"/> samples (zeros after the last sample), tapered by
        /// <paramref name="window"/>; amplitudes are corrected for the window's gain, so a sine of amplitude A shows
        /// A / √2 in its bin.
        /// </summary>
        /// <param name="bins">Bins from DC up to half the sampling rate: a power of two.</param>
        public static SpectrumResult Compute(double[] samples, double sampleInterval, int bins, SpectrumWindowFunction window)
        {
            var length = 2 * bins;
            var taper = new float[length];
            for (var i = 0; i < length; i++)
                taper[i] = 1;
            var windows = SimpleIoC.Current.Resolve<IWindows>();
            switch (window)
            {
                case SpectrumWindowFunction.Hann:
                    windows.WindowHann(taper);
                    break;
                case SpectrumWindowFunction.Hamming:
                    windows.WindowHamming(taper);
                    break;
                case SpectrumWindowFunction.Bartlett:
                    windows.WindowBartlett(taper);
                    break;
                case SpectrumWindowFunction.Blackman:
                    windows.WindowBlackmanStd(taper);
                    break;
            }

            var gain = taper.Average(value => (double)value);
            var data = new double[length];
            for (var i = 0; i < Math.Min(length, samples.Length); i++)
                data[i] = samples[i] * taper[i];

            double[] magnitudes;
            using (var fft = new RDFTD(length))
                magnitudes = fft.Run(data);
            // The transform is divided by N: a sine of amplitude A shows A / 2 in its bin, A / √2 RMS is √2 times
            // that; DC shows its own value.
            for (var bin = 0; bin < magnitudes.Length; bin++)
                magnitudes[bin] *= (bin == 0 ? 1 : Math.Sqrt(2)) / gain;
            return new SpectrumResult(1 / (length * sampleInterval), magnitudes);
        }
    }
}
