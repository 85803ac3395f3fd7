/*
 * Converts voltages to sound pressure levels in dB and adds A, B or C frequency weighting to them.
 * The static overload handles one value: it converts it with SoundPressureConverter and then adds
 * the weighting taken at frequency scaleX. The instance overload works on a spectrum in place. It
 * first turns every bin into 20*log10(v/VRef) and then adds a per-bin weighting table. Each
 * instance caches one table per curve, keyed by length and frequency scale. DbF and None give dB
 * with no weighting added.
 */
using System;
using BrivaVik.Signals;
using NorleFen.Performance;

namespace Velbebex.Automotive.DSP
{
    public class SoundPressureWeightings
    {
        /// <summary>
        /// Reference voltage for the spectrum dB conversion: a value equal to VRef maps to 0 dB,
        /// and ten times VRef maps to 20 dB.
        /// </summary>
        public const float VRef = 9.0E-07F;

        /// <summary>
        /// Cached per-bin weighting tables for A, B and C, each paired with the frequency scale it
        /// was built for.
        /// </summary>
        private float[] ks0 = null;
        private float[] ks1 = null;
        private float[] ks2 = null;
        private double ks0Scale;
        private double ks1Scale;
        private double ks2Scale;

        /// <summary>
        /// Weights a single value, not a spectrum. The weighting is taken at index 1, so the
        /// frequency term is 1 * scaleX, that is scaleX.
        /// </summary>
        public static double ApplyWeighting(double valueInVolts, double scaleX, SPLWeighting splWeighting)
        {
            double dbNonWeighted = SoundPressureConverter.TransformToDecibels(valueInVolts);
            double dbWeighted;

            switch (splWeighting)
            {
                case SPLWeighting.DbA:
                    dbWeighted = dbNonWeighted + WeightingA(1, scaleX);
                    break;
                case SPLWeighting.DbB:
                    dbWeighted = dbNonWeighted + WeightingB(1, scaleX);
                    break;
                case SPLWeighting.DbC:
                    dbWeighted = dbNonWeighted + WeightingC(1, scaleX);
                    break;
                default:
                    // Do nothing for SoundPressureWeighting.DbF and for None.
                    dbWeighted = dbNonWeighted;
                    break;
            }

            return dbWeighted;
        }

        /// <summary>
        /// Changes spectrum.Data in place, so calling this twice on the same data applies the dB
        /// conversion twice.
        /// </summary>
        public void ApplyWeighting(SignalF spectrum, SPLWeighting splWeighting)
        {
            ApplySpectrumNoWeighting(spectrum.Data);

            switch (splWeighting)
            {
                case SPLWeighting.DbA:
                    ApplySpectrumWeighting(GetWeightingA(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;
                case SPLWeighting.DbB:
                    ApplySpectrumWeighting(GetWeightingB(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;
                case SPLWeighting.DbC:
                    ApplySpectrumWeighting(GetWeightingC(spectrum.Length, spectrum.ScaleX), spectrum.Data);
                    break;
                default:
                    // Do nothing for SoundPressureWeighting.DbF and for None.
                    break;
            }
        }

        /// <summary>
        /// A-weighting gain in dB at frequency index * frequencyScaleX: the rational response fi
        /// goes through 20*log10 and is offset by 2 dB. At index 0, xi and fi are 0 and
        /// Math.Log10(0) is negative infinity, so bin 0 of every table built here is negative
        /// infinity; the same holds for B and C.
        /// </summary>
        private static float WeightingA(int index, double frequencyScaleX)
        {
            double xi = (index * frequencyScaleX);
            double fi = 1.4884e8 * Math.Pow(xi, 4) / ((xi * xi + 20.6 * 20.6) * Math.Sqrt((xi * xi + 11599.29) * (xi * xi + 737.9 * 737.9)) * (xi * xi + 1.4884e8));
            return (float)(2 + 20 * Math.Log10(fi));
        }

        /// <summary>
        /// Same form as WeightingA, with a cubic numerator, a single square-root term and a 0.17 dB
        /// offset.
        /// </summary>
        private static float WeightingB(int index, double frequencyScaleX)
        {
            double xi = (index * frequencyScaleX);
            double fi = 1.4884e8 * Math.Pow(xi, 3) / ((xi * xi + 20.6 * 20.6) * Math.Sqrt(xi * xi + 2.5122250e4) * (xi * xi + 1.4884e8));
            return (float)(0.17 + 20 * Math.Log10(fi));
        }

        /// <summary>
        /// Quadratic numerator, no square-root term and a 0.06 dB offset.
        /// </summary>
        private static float WeightingC(int index, double frequencyScaleX)
        {
            double xi = (index * frequencyScaleX);
            double fi = 1.4884e8 * Math.Pow(xi, 2) / ((xi * xi + 20.6 * 20.6) * (xi * xi + 1.4884e8));
            return (float)(.06 + 20 * Math.Log10(fi));
        }

        /// <summary>
        /// Combines the dB weighting table with the spectrum data through the IMaths service
        /// resolved from SimpleIoC.
        /// </summary>
        private static void ApplySpectrumWeighting(float[] weighting, float[] data)
        {
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().Add(weighting, data);
        }

        /// <summary>
        /// Three in-place passes give 20*log10(v/VRef). Example: 9e-6 becomes 10 after scaling, 1
        /// after log10, and 20 dB after the final multiply.
        /// </summary>
        private static void ApplySpectrumNoWeighting(float[] data)
        {
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().MultiplyConstant(data, (float)(1 / VRef));
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().Log10(data);
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().MultiplyConstant(data, (float)20);
        }

        /// <summary>
        /// The table is rebuilt only when it is missing, shorter than length, or built for another
        /// frequencyScaleX. A longer table for the same frequencyScaleX is returned as is.
        /// </summary>
        private float[] GetWeightingA(int length, double frequencyScaleX)
        {
            // Generate a frequency weighting
            if (ks0 == null || ks0.Length < length || ks0Scale != frequencyScaleX)
            {
                // A rebuild allocates exactly length entries, and entry i is weighted at frequency
                // i * frequencyScaleX.
                ks0 = new float[length];
                // The stored scale is compared with != on doubles, so any different scale, however
                // close, forces a rebuild on the next call.
                ks0Scale = frequencyScaleX;
                for (int i = 0; i < length; i++)
                {
                    ks0[i] = WeightingA(i, frequencyScaleX);
                }
            }
            return ks0;
        }

        /// <summary>
        /// Same caching rule as GetWeightingA, using ks1 and ks1Scale.
        /// </summary>
        private float[] GetWeightingB(int length, double frequencyScaleX)
        {
            // Generate a frequency weighting
            if (ks1 == null || ks1.Length < length || ks1Scale != frequencyScaleX)
            {
                ks1 = new float[length];
                ks1Scale = frequencyScaleX;
                for (int i = 0; i < length; i++)
                {
                    ks1[i] = WeightingB(i, frequencyScaleX);
                }
            }
            return ks1;
        }

        /// <summary>
        /// Same caching rule as GetWeightingA, using ks2 and ks2Scale.
        /// </summary>
        private float[] GetWeightingC(int length, double frequencyScaleX)
        {
            // Generate a frequency weigthing
            if (ks2 == null || ks2.Length < length || ks2Scale != frequencyScaleX)
            {
                ks2 = new float[length];
                ks2Scale = frequencyScaleX;
                for (int i = 0; i < length; i++)
                {
                    ks2[i] = WeightingC(i, frequencyScaleX);
                }
            }
            return ks2;
        }
    }
}
