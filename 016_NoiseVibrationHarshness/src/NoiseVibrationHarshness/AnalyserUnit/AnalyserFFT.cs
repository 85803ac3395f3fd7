using Velbebex.Automotive.DSP.Spectrum;
using BrivaVik.Signals;
using System;
using System.Collections.Generic;
using System.Linq;
using NoiseVibrationHarshness.VibrationSettings;

namespace NoiseVibrationHarshness.AnalyserUnit
{
    /// <summary>
    /// A class used to perform FFT analysis on a signal
    /// </summary>
    public class AnalyserFFT
    {
        private readonly FFTUnit _fftUnit;
        private readonly WindowType _windowType;
        private readonly FrequencyValue _maxFrequencyOfInterest;

        /// <summary>
        /// Constructor
        /// </summary>
        /// <param name="unit">FFTUnit to use</param>
        /// <param name="type">WindowType to use</param>
        /// <param name="maxFrequencyOfInterest">Maximum frequency of interest</param>
        public AnalyserFFT(FFTUnit unit, WindowType type, FrequencyValue maxFrequencyOfInterest)
        {
            _windowType = type;
            _maxFrequencyOfInterest = maxFrequencyOfInterest;
            _fftUnit = unit;
        }


        /// <summary>
        /// Performs an FFT on a signal
        /// </summary>
        /// <param name="signal"></param>
        /// <returns></returns>
        public SignalF Process(SignalF signal)
        {
            // The window type is passed to the transform as its integer value.
            var result = _fftUnit.ForwardTransform2(signal, (int) _windowType, _maxFrequencyOfInterest.Units);
            var resultI = result.ConvertX(Math.Min(_maxFrequencyOfInterest.Frequency, result.RangeX.High));
            //move all to a new blank signal so no array markers exist
            var resultF = new SignalF(resultI, result.ScaleX);
            //We may only want to see frequencies only up to the target freq, lets limit the array
            var increment = _maxFrequencyOfInterest.Frequency / result.RangeX.High;
            // When the ratio is 1 or more, the length stays resultI. Example: resultI 1000 with
            // ratio 2 gives 2000 slots, and the copy fills only the first 1000.
            var length = increment < 1 ? resultI : (int)Math.Floor(resultI * increment);
            resultF.Data = new float[length];
            Array.Copy(result.Data, resultF.Data, resultI);
            // The source signal is invalidated once its data has been copied, so it is not used
            // again after this call.
            result.Invalidate();
            return resultF;
        }


    }

    /// <summary>
    /// Effect graph unit to perform every maths algorithm excluding FFT
    /// </summary>
    public class AverageMaths : IMathsOperation
    {
        /// <summary>
        /// Method to apply the logic of the maths op (as dictated by the interface), returns null if no signals are expected
        /// </summary>
        /// <param name="signals">Signals required to perform the maths</param>
        /// <returns>Resultant signal</returns>
        public Signal PerformMaths(Signal[] signals)
        {
            //We need to perform a signal average here averages all non-null signals together
            //need to identify which signals are null
            //Add these on the CPU - faster than GPU
            //We can skip null signals when adding
            var hasChannels = new List<int>();

            for (int i = 0; i < signals.Length; i++)
            {
                if (signals[i] != null) hasChannels.Add(i);
            }

            //If everything is dead we should have null result
            if (hasChannels.Count == 0) return null;

            //If we only have one signal we can't average, return that signal
            if (hasChannels.Count == 1) return signals[hasChannels[0]];

            //Our return signal
            var result = SignalF.Convert(signals[hasChannels[0]]); //Take scalings etc. from the first one with data
            // A new zeroed array takes the place of the copied samples, which would otherwise be
            // counted twice in the sum.
            result.Data = new float[signals[hasChannels[0]].Data.Length]; //Must clear data so not added to values

            // Every non-null input is cast to SignalS, so any other signal type fails here.
            foreach (var signal in QuavoRix.IEnumerableTools.NotNull(signals).Cast<SignalS>().Select(s => new SignalF(s)))
            {
                Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IMathsArray>().Add(signal.Data, result.Data);
            }

            //We should - in theory :) - now have the sum, time to average and convert back to the original type
            Velbebex.SimpleIoC.Current.Resolve<NorleFen.Performance.IMathsConstant>().DivideByConstant(result.Data, hasChannels.Count);

            //We may need to convert back from floats to shorts as we using the result as an arg for perform below
            return SignalS.Convert(result); //This will do nothing if it is SignalS already
        }
    }
}
