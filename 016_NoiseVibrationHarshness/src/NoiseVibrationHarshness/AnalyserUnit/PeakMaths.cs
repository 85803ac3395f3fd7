/*
 * Merges several short-sample signals into one that holds, at each sample position, the largest
 * value found across the inputs. Null inputs are ignored. With no signals left the result is null,
 * and a single signal is returned unchanged. Otherwise the inputs are cast to SignalS and a new
 * signal shaped like the first one is filled and invalidated.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using QuavoRix;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    public class PeakMaths : IMathsOperation
    {
        public Signal PerformMaths(Signal[] signals)
        {
            var validIndices = new List<int>();
            for (int i = 0; i < signals.Length; i++)
            {
                if (signals[i] != null)
                {
                    validIndices.Add(i);
                }
            }

            if (validIndices.Count == 0)
            {
                return null; // Return a null signal if all inputs are null
            }

            if (validIndices.Count == 1)
            {
                // The same instance is returned, not a copy, so later changes to it affect the
                // caller's input.
                return signals[validIndices[0]]; // Return the only non-null signal
            }

            // Extract non-null SignalS from the input signals
            var nonNullSignals = signals.Cast<SignalS>().NotNull();
            // Cast requires every non-null input to be a SignalS.
            var signalArray = nonNullSignals as SignalS[] ?? nonNullSignals.ToArray();
            var firstSignal = signalArray.First();
            var resultSignal = firstSignal.CloneEmpty();
            // The output length follows the first signal, so extra samples in longer signals are
            // dropped.
            resultSignal.Data = new short[firstSignal.Data.Length];

            // Perform peak selection
            for (var i = 0; i < resultSignal.Data.Length; i++)
            {
                // Starting at short.MinValue lets any real sample replace it; samples -3, 7 and 2
                // give 7.
                short max = short.MinValue;

                foreach (var signal in signalArray)
                {
                    // A signal shorter than the output simply takes no part at the positions it
                    // lacks.
                    if (signal.Data.Length > i)
                    {
                        max = Math.Max(max, signal.Data[i]);
                    }
                }

                resultSignal.Data[i] = max;
            }

            resultSignal.Invalidate();
            return resultSignal;
        }
    }
}
