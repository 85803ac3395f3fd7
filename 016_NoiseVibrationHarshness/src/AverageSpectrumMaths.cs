/*
 * Averages the spectra of several channel results bin by bin. CalculateSpectrum takes one spectrum
 * from each non-null result through the supplied selector and adds it into a zero-filled buffer
 * shaped like the first spectrum. It then divides by the number of results that contributed and,
 * if asked, scales the mean with the first result's unit base. The base class calls it lazily and
 * caches what it returns.
 */
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using NorleFen.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;

internal sealed class AverageSpectrumMaths : VibrationAnalyserAllChannelMathResultBase
{
    internal AverageSpectrumMaths(IEnumerable<IVibrationAnalyserAllChannelResults> results, IVibrationSettings vibrationSettings)
        : base(results, vibrationSettings)
    {
    }

    protected override SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> results,
        Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrum, bool applyScaling)
    {
        SignalF signal = null;
        SIUnitBase resultUnitBase = null;
        var resultsCount = 0;
        foreach (var channel in results)
        {
            if (channel != null)
            {
                if (resultUnitBase == null)
                    resultUnitBase = channel.UnitBase;

                resultsCount++;
                var channelSpectrum = getSpectrum(channel);
                if (signal == null)
                {
                    signal = channelSpectrum.CloneEmpty();
                    // A fresh zeroed array keeps the clone's layout without its values, so the
                    // first Add starts from zero rather than doubling the first spectrum.
                    signal.Data = new float[channelSpectrum.Data.Length];
                }

                var maths = Velbebex.SimpleIoC.Current.Resolve<IMathsArray>();
                maths.Add(channelSpectrum.Data, signal.Data);
            }
        }

        if (signal != null)
        {
            var constant = Velbebex.SimpleIoC.Current.Resolve<IMaths>();
            // Only non-null results are counted, so with three channels whose bin reads 2, 4 and 6
            // the sum 12 is divided by 3 to give 4.
            constant.DivideByConstant(signal.Data, resultsCount);

            if (applyScaling)
                signal = resultUnitBase == null ? null : ScaleSignal(resultUnitBase, signal);
            signal?.Invalidate();
        }

        return signal;
    }
}
