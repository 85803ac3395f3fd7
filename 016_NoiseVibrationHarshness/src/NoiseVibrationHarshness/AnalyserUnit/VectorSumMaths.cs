/*
 * Combines several signals into their vector sum, the square root of the summed squares at each
 * sample. Null inputs are ignored, and none gives null. One signal is reduced to its absolute
 * value. Otherwise each signal is converted to float, squared, added into a zeroed buffer shaped
 * like the first one, and square-rooted. The result is converted back to a short-sample signal and
 * invalidated.
 */
using System.Linq;
using QuavoRix;
using Velbebex;
using NorleFen.Performance;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class VectorSumMaths : IMathsOperation
    {
        public Signal PerformMaths(Signal[] signals)
        {
            var channels = signals.NotNull().Count();

            if (channels == 0)
                return null;

            var maths = SimpleIoC.Current.Resolve<IMathsArray>();
            SignalF summedSignal;
            // For one channel the square root of its square is its absolute value, so a sample of
            // -3 becomes 3.
            if (channels == 1)
            {
                summedSignal = SignalF.Convert(signals.NotNull().First());
                var result = summedSignal.CloneEmpty();
                maths.Abs(summedSignal.Data, out float[] resultAbsFFT);
                result.Data = resultAbsFFT;
                Signal vsum = SignalS.Convert(result);
                vsum.Invalidate();
                return vsum;
            }

            SignalF resultSig = null;
            foreach (var signal in signals)
            {
                if (signal != null)
                {
                    var sigF = SignalF.Convert(signal);
                    if (resultSig == null)
                    {
                        resultSig = sigF.CloneEmpty();
                        // The buffer length comes from the first non-null signal.
                        resultSig.Data = new float[sigF.Data.Length];
                    }

                    // Each signal is squared before it is added, so two channels reading 3 and 4
                    // add to 9 + 16 = 25.
                    maths.Square(0, sigF.Data.Length, sigF.Data);
                    maths.Add(sigF.Data, resultSig.Data);
                }
            }

            if (resultSig != null)
            {
                // The root of the accumulated sum gives the vector magnitude, for example the
                // square root of 25, which is 5.
                maths.SquareRoot(resultSig.Data, out float[] sumSqrtFFT);
                resultSig.Data = sumSqrtFFT;

                // The float result is converted back to SignalS, matching the short-sample type
                // that the peak operation produces.
                Signal vsum = SignalS.Convert(resultSig);
                vsum.Invalidate();
                return vsum;
            }

            return null;
        }
    }
}
