/*
 * Windows a signal and takes its real forward FFT in two ways. In the static path, Window copies
 * the samples and multiplies a window into the copy. TransformInternal then fits the copy to a
 * power of two near twice its length and runs a new RDFTF, which returns complex output; Magnitude
 * turns that into magnitudes. In the instance path, ForwardTransform2 fits the windowed copy to
 * the size of the RDFTF built in the constructor and runs it with a frequency unit. It then
 * divides the result in place to restore amplitude.
 */
using System;
using BrivaVik.Signals;
using BrivaVik.Units;
using Velbebex.Common;
using System.Diagnostics;
using NorleFen.Performance;

namespace Velbebex.Automotive.DSP.Spectrum
{
    public class FFTUnit
    {
        /// <summary>
        /// Equals 1/sqrt(2); ForwardTransform2 halves it and scales it by a length ratio to get its
        /// divisor.
        /// </summary>
        private const double SineAmplitudeRestoreFactor = 1 / 1.41421356237310;

        private readonly int requestedFFTSize;
        private readonly BrivaVik.RDFTF fft;

        /// <summary>
        /// requiredNumberOfBins sizes the RDFTF that every ForwardTransform2 call reuses; the
        /// static transforms build their own.
        /// </summary>
        public FFTUnit(int requiredNumberOfBins)
        {
            Tracer.WriteLine(TraceLevel.Info, "Creating FFT Unit of size = " + requiredNumberOfBins, true);
            this.requestedFFTSize = requiredNumberOfBins;
            this.fft = new BrivaVik.RDFTF(requestedFFTSize);
        }

        /// <summary>
        /// type selects the window in Window2: 0 gives Hann, 2 gives flat top, and any other value
        /// leaves a window of ones.
        /// </summary>
        public static ZignalF ForwardTransform(SignalF signal, int type)
        {
            return TransformInternal(Window(signal, type));
        }

        public static SignalF Magnitude(ZignalF fft)
        {
            return ZignalF.Magnitude(fft);
        }

        public static SignalF MagnitudeTransform(SignalF signal, int type)
        {
            return Magnitude(ForwardTransform(signal, type));
        }

        /// <summary>
        /// Unlike the static path, the windowed copy is fitted to GetNearestPow2(fft.Length)
        /// samples, not to twice its own length.
        /// </summary>
        public SignalF ForwardTransform2(SignalF signal, int type, UnitBase frequencyUnit)
        {
            var truncatedSignal = Truncate(Window(signal, 0, signal.Length, type), fft.Length);
            var fftResult = fft.Run(truncatedSignal, frequencyUnit);
            // Divisor = (0.7071/2) * original length / fitted length. Example: a 4096-sample
            // signal fitted to 2048 gives 0.354 * 2, about 0.707.
            float dividingFactor = (float)(SineAmplitudeRestoreFactor / 2) * (float)signal.Length / (float)truncatedSignal.Length;
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().DivideByConstant(fftResult.Data, dividingFactor);
            fftResult.Invalidate();
            return fftResult;
        }

        /// <summary>
        /// Sums five cosine terms with alternating signs over length points, with i running from 0
        /// to length-1 and a phase step of pi/(length-1).
        /// </summary>
        private static float[] GenerateFlatTopWindow(int length)
        {
            float[] w = new float[length];
            var temp = Math.PI / (length - 1);
            for (var i = 0; i < length; i++)
            {
                double tempa0 = 1.93 * Math.Cos(2 * temp * i);
                double tempa1 = 1.29 * Math.Cos(4 * temp * i);
                double tempa2 = 0.388 * Math.Cos(6 * temp * i);
                double tempa3 = 0.032 * Math.Cos(8 * temp * i);
                w[i] = (float)(1 - tempa0 + tempa1 - tempa2 + tempa3);
            }
            return w;
        }

        private static SignalF Window(SignalF data, int type)
        {
            return Window(data, 0, data.Length, type);
        }

        private static SignalF Window(SignalF data, int index, int length, int type)
        {
            // Copies length samples starting at index into a new signal, so the in-place windowing
            // in Window2 leaves the caller's data as it is.
            SignalF tempSignal = (SignalF)data.CloneEmpty(length);
            System.Array.Copy(data.Data, index, tempSignal.Data, 0, length);

            tempSignal.ScaleX = data.ScaleX;
            tempSignal.Invalidate();

            return Window2(tempSignal, type);
        }

        private static SignalF Window2(SignalF data, int window)
        {
            int length = data.Length;
            var windowVal = new float[length];

            // Starts the window as all ones, which is also what window types other than 0 and 2
            // end up with.
            Velbebex.SimpleIoC.Current.Resolve<IArray>().Set(0, length, windowVal, 1);

            switch (window)
            {
                case 0: // Hann
                    Velbebex.SimpleIoC.Current.Resolve<IWindows>().WindowHann(windowVal);
                    break;
                case 2: // Flat top
                    // Flat top replaces the ones array with a freshly generated one.
                    windowVal = GenerateFlatTopWindow(length);
                    break;
                default:
                    break;
            }

            // Multiplies the window into data.Data in place and returns that same signal object.
            Velbebex.SimpleIoC.Current.Resolve<IMaths>().Multiply(windowVal, data.Data, length);
            return data;
        }

        private static SignalF Truncate(SignalF fftInput, int maxLen)
        {
            var fftInputClone = fftInput.Clone();
            // Works on a clone and trims or extends it on the right until it holds
            // GetNearestPow2(maxLen) samples.
            int newLength = BrivaVik.FFT.GetNearestPow2(maxLen);
            if (newLength < fftInputClone.Data.Length)
            {
                fftInputClone.TruncateRight(fftInputClone.Data.Length - newLength);
            }
            else if (newLength > fftInputClone.Data.Length)
            {
                fftInputClone.ExtendRight(newLength - fftInputClone.Data.Length);
            }
            return fftInputClone;
        }

        private static ZignalF TransformInternal(SignalF signal)
        {
            var fftInputClone = signal.Clone();
            // Targets twice the input length, so a 1000-sample signal is fitted to
            // GetNearestPow2(2000) samples; each call builds its own RDFTF of that size.
            int newLength = BrivaVik.FFT.GetNearestPow2(fftInputClone.Length * 2);
            var rdft = new BrivaVik.RDFTF(newLength);
            if (newLength < fftInputClone.Data.Length)
            {
                fftInputClone.TruncateRight(fftInputClone.Data.Length - newLength);
            }
            else if (newLength > fftInputClone.Data.Length)
            {
                fftInputClone.ExtendRight(newLength - fftInputClone.Data.Length);
            }
            return rdft.Forward(fftInputClone);
        }
    }
}
