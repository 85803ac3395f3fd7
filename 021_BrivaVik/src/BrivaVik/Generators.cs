/*
 * Static factories build test signals (sine, cosine and sinc) in four sample types: short, int,
 * float and double. The short and int versions write samples at full integer scale and pass the
 * amplitude to the signal constructor as a third argument. The float and double versions multiply
 * the amplitude into the samples themselves. GeneratorD.CylBal reuses GeneratorD.Sin to make one
 * half-sine lobe per cylinder, then chains the lobes in turn until the requested length is
 * reached.
 */
using System;

using NorleFen.Performance;

using BrivaVik.Ranges;
using BrivaVik.Signals;

#region BrivaVik

namespace BrivaVik
{
    #region GeneratorS (Signal of Short Data)
    /// <summary>
    /// Summary description for GeneratorS.
    /// </summary>
    public static class GeneratorS
    {
        public static SignalS Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            // Example: SamplingFrequency 1000 and Length 0.5 give TimeScale 0.001 and 500 points;
            // the int cast truncates, so Length 0.0015 gives just 1 point.
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            // Samples are written at full scale (±32767) and Amplitude is not multiplied into
            // them; it reaches the signal only through the third constructor argument, as
            // Amplitude/32767.
            SignalS signal = new SignalS(NumPoints, TimeScale, Amplitude / 32767.0);
            double WFreq = Math.PI * 2.0 * Frequency;

            // Phase is in radians and is subtracted, so sample i is sin(2π·Frequency·i/fs −
            // Phase); a Phase of π/2 therefore yields −cos rather than cos.
            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (short)(32767.0 * Math.Sin(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalS Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            SignalS signal = new SignalS(NumPoints, TimeScale, Amplitude / 32767.0);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (short)(32767.0 * Math.Cos(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalS Sinc(RangeD r, int numSamples)
        {
            // The range is split into numSamples steps, so sampling starts at r.Low and stops one
            // step short of the end; e.g. range 0..10 with 5 samples gives x = 0, 2, 4, 6, 8.
            double scaleX = r.Length / numSamples;
            SignalS s = new SignalS(numSamples, scaleX, 1.0 / 32767.0);
            for (int i = 0; i < numSamples; i++)
                s.Data[i] = sinc(r.Low + i * scaleX);
            return s;
        }

        /// <summary>
        /// Unnormalised sinc, sin(x)/x with x in radians, at full short scale. Only an exact 0
        /// takes the limit branch, which avoids 0/0; values close to 0 still go through the
        /// division.
        /// </summary>
        static short sinc(double x)
        {
            if (x == 0)
                return short.MaxValue;
            else
                return (short)(32767.0 * Math.Sin(x) / x);
        }
    }
    #endregion
    #region GeneratorI (Signal of Integer Data)
    /// <summary>
    /// Summary description for GeneratorI.
    /// </summary>
    public static class GeneratorI
    {
        public static SignalI Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            // Same scheme as GeneratorS, with 2147483647 as the full scale for int samples and the
            // amplitude again passed as the third constructor argument.
            SignalI signal = new SignalI(NumPoints, TimeScale, Amplitude / 2147483647.0);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (int)(2147483647.0 * Math.Sin(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalI Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            SignalI signal = new SignalI(NumPoints, TimeScale, Amplitude / 2147483647.0);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (int)(2147483647.0 * Math.Cos(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalI Sinc(RangeD r, int numSamples)
        {
            double scaleX = r.Length / numSamples;
            SignalI s = new SignalI(numSamples, scaleX, 1.0 / 2147483647.0);
            for (int i = 0; i < numSamples; i++)
                s.Data[i] = sinc(r.Low + i * scaleX);
            return s;
        }

        static int sinc(double x)
        {
            if (x == 0)
                return int.MaxValue;
            else
                return (int)(2147483647.0 * Math.Sin(x) / x);
        }
    }
    #endregion
    #region GeneratorF (Signal of Float Data)
    /// <summary>
    /// Contains methods to generate signals of type <see cref="BrivaVik.Signals.SignalF"/>.
    /// </summary>
    public static class GeneratorF
    {
        /// <summary>
        /// Returns a SignalF with type Sinusoidal.
        /// </summary>
        /// <param name="Amplitude">Max deviation.</param>
        /// <param name="Frequency"> The number of Hz the sine wave changes.</param>
        /// <param name="Phase">Phase offset of the sine wave.</param>
        public static SignalF Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1d / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            // Here Amplitude is multiplied into the float samples, so no scale argument is passed
            // to the constructor.
            SignalF signal = new SignalF(NumPoints, TimeScale);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (float)(Amplitude * Math.Sin(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalF Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            SignalF signal = new SignalF(NumPoints, TimeScale);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = (float)(Amplitude * Math.Cos(WFreq * i / SamplingFrequency - Phase));

            return signal;
        }

        public static SignalF Sinc(RangeD r, int numSamples)
        {
            double scaleX = r.Length / numSamples;
            SignalF s = new SignalF(numSamples, scaleX);
            for (int i = 0; i < numSamples; i++)
                s.Data[i] = sinc(r.Low + i * scaleX);
            return s;
        }

        static float sinc(double x)
        {
            if (x == 0)
                return 1f;
            else
                return (float)(Math.Sin(x) / x);
        }
    }
    #endregion
    #region GeneratorD (Signal of Double Data)
    /// <summary>
    /// Summary description for GeneratorD.
    /// </summary>
    public static class GeneratorD
    {
        public static SignalD Sin(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            SignalD signal = new SignalD(NumPoints, TimeScale);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = Amplitude * Math.Sin(WFreq * i / SamplingFrequency - Phase);

            return signal;
        }

        public static SignalD Cos(double Amplitude, double Frequency, double Phase, double Length, double SamplingFrequency)
        {
            double TimeScale = 1.0 / SamplingFrequency;
            int NumPoints = (int)(Length / TimeScale);

            SignalD signal = new SignalD(NumPoints, TimeScale);
            double WFreq = Math.PI * 2.0 * Frequency;

            for (int i = 0; i < NumPoints; i++)
                signal.Data[i] = Amplitude * Math.Cos(WFreq * i / SamplingFrequency - Phase);

            return signal;
        }

        public static SignalD Sinc(RangeD r, int numSamples)
        {
            double scaleX = r.Length / numSamples;
            SignalD s = new SignalD(numSamples, scaleX);
            for (int i = 0; i < numSamples; i++)
                s.Data[i] = sinc(r.Low + i * scaleX);
            return s;
        }

        static double sinc(double x)
        {
            if (x == 0)
                return 1.0;
            else
                return Math.Sin(x) / x;
        }

        /// <summary>
        /// Builds one half-sine lobe per entry of cyls and appends them in round-robin order until
        /// the result spans Length. Each lobe's height is its cyls value divided by 180. An empty
        /// cyls throws IndexOutOfRangeException at b[index++].
        /// </summary>
        public static SignalD CylBal(int rpm, float[] cyls, double Length, double SamplingFrequency)
        {
            SignalD[] b = new SignalD[cyls.Length];
            // This is all int arithmetic, truncated before it becomes a double: 4 cylinders at
            // 1000 rpm give 4000/60 = 66, then 66/2 = 33.
            double hfreq = cyls.Length * rpm / 60 / 2;

            for (int i = 0; i < b.Length; i++)
                b[i] = GeneratorD.Sin(cyls[i] / 180f, hfreq / 2.0, 0, 1.0 / hfreq, SamplingFrequency);

            int index = 0;
            SignalD cyleq = b[index++].Clone();
            // The wrap is needed here as well, so a single-cylinder array keeps reusing b[0].
            if (index >= b.Length)
                index = 0;
            cyleq.ScaleX = 1.0 / SamplingFrequency;
            // Lobes are added whole, so the total can overshoot Length; the trim below cuts the
            // excess from the right.
            while (cyleq.RangeX.Length < Length)
            {
                cyleq.Concatenate(b[index++]);
                if (index >= b.Length)
                    index = 0;
            }
            if (cyleq.RangeX.Length > Length)
                cyleq.TruncateRight(cyleq.RangeX.Length - Length);
            return cyleq;
        }
    }
    #endregion
}

#endregion
