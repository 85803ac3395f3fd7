/*
 * Merges the spectra of several channels into one spectrum. Each spectrum is squared bin by bin
 * and added into a running sum, and the square root of the sum is taken at the end, so bins of 3
 * and 4 give 5. Null results are skipped. The first non-null result's unit is used for optional
 * scaling.
 */
using System.Collections.Generic;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;
using Velbebex;
using NorleFen.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;

internal sealed class VectorSumAllChannelResults : VibrationAnalyserAllChannelMathResultBase
{
    internal VectorSumAllChannelResults(IEnumerable<IVibrationAnalyserAllChannelResults> vibrationAnalyserChannelResultsBase, IVibrationSettings vibrationSettings) : base(vibrationAnalyserChannelResultsBase, vibrationSettings)
    {
    }
    /// <summary>
    /// Returns null when there are no non-null results, or when scaling is asked for but no unit
    /// was found. The sum is sized from the first spectrum, so every spectrum must have at least
    /// that many bins.
    /// </summary>
    protected override SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> fftResults, System.Func<IVibrationAnalyserAllChannelResults, SignalF> fftSelector, bool isScaled)
    {
        SignalF sumSpectrum = null;
        SIUnitBase siUnit = null;
        foreach (var fftResult in fftResults)
        {
            if (fftResult == null)
            {
                continue;
            }

            if (siUnit == null)
            {
                siUnit = fftResult.UnitBase;
            }

            // Square works on the clone of the selector's spectrum rather than on the spectrum it
            // returned.
            var spectrum = fftSelector(fftResult).Clone();
            if (sumSpectrum == null)
            {
                sumSpectrum = spectrum.CloneEmpty();
                sumSpectrum.Data = new float[spectrum.Data.Length];
            }
            SimpleIoC.Current.Resolve<IMathsArray>().Square(0, spectrum.Data.Length, spectrum.Data);
            SimpleIoC.Current.Resolve<IMathsArray>().Add(spectrum.Data, sumSpectrum.Data);
        }

        if (sumSpectrum != null)
        {
            SimpleIoC.Current.Resolve<IMathsArray>().SquareRoot(sumSpectrum.Data, out var results);
            sumSpectrum.Data = results;
            if (isScaled)
            {
                sumSpectrum = siUnit == null
                    ? null
                    : ScaleSignal(siUnit, sumSpectrum);
            }
            sumSpectrum?.Invalidate();
        }
        
        return sumSpectrum;
    }
}
