/*
 * Combines the spectra of several channel results into a per-bin maximum. The first non-null
 * result's spectrum seeds the result through Clone, and each later one is merged into it with
 * MaxEvery. The combined spectrum is optionally scaled with the first result's unit base. Unlike
 * the averaging variant, nothing is divided, because a maximum needs no count.
 */
using Velbebex;
using NorleFen.Performance;
using BrivaVik.Signals;
using BrivaVik.Units;
using System;
using System.Collections.Generic;
using NoiseVibrationHarshness.AnalyserUnit;
using NoiseVibrationHarshness.VibrationSettings;

internal sealed class MaxSpectrumMaths : VibrationAnalyserAllChannelMathResultBase
{
    internal MaxSpectrumMaths(IEnumerable<IVibrationAnalyserAllChannelResults> results, IVibrationSettings vibrationSettings)
        : base(results, vibrationSettings)
    {
    }

    protected override SignalF CalculateSpectrum(IEnumerable<IVibrationAnalyserAllChannelResults> results,
                                                 Func<IVibrationAnalyserAllChannelResults, SignalF> getSpectrum, bool applyScaling)
    {
        SignalF signal = null;
        SIUnitBase resultUnitBase = null;
        foreach (var channel in results)
        {
            if (channel != null)
            {
                if (resultUnitBase == null)
                    resultUnitBase = channel.UnitBase;

                var orderSpectrum = getSpectrum(channel);
                if (signal == null)
                {
                    signal = orderSpectrum.Clone();
                }
                else
                {
                    var levels = Velbebex.SimpleIoC.Current.Resolve<ILevels>();
                    // Each later spectrum is folded into the running result; for example bins {1,
                    // 5} and {3, 2} give {3, 5}.
                    levels.MaxEvery(orderSpectrum.Data, signal.Data);
                }
            }
        }

        if (signal != null)
        {
            if (applyScaling)
                signal = resultUnitBase == null ? null : ScaleSignal(resultUnitBase, signal);
            signal?.Invalidate();
        }

        return signal;
    }
}
