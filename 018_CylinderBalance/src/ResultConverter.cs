using System;
using CylinderBalance;

/// <summary>
/// Turns one ripple analysis of the setup wizard's signal check (RippleStage) into the two levels
/// the step judges over its six readings.
/// </summary>
internal static class ResultConverter
{
    internal sealed class BatteryAcRipple
    {
        /// <summary>
        /// Mean of the rectified AC ripple (V): the DC average of the total AC level.
        /// </summary>
        public double TotalAcLevelDcAverage { get; set; }
    }

    internal sealed class AnalysisResult
    {
        public BatteryAcRipple BatteryAcRippleStep { get; set; }

        /// <summary>
        /// How far the ripple peak stands above the side peaks of the spectrum: 1 - NoiseFactor.
        /// </summary>
        public double RippleYAxisOffset { get; set; }
    }

    /// <summary>
    /// A failed analysis throws its exception, so the step does not count that reading.
    /// </summary>
    public static AnalysisResult ConvertToProperResultType(CylinderBalanceAnalyzeResult result)
    {
        if (result.Exception != null)
        {
            throw result.Exception;
        }
        float[] data = BrivaVik.Signals.SignalF.Convert(result.Signal).Data;
        double sum = 0;
        for (int i = 0; i < data.Length; i++)
        {
            sum += Math.Abs(data[i]);
        }
        return new AnalysisResult
        {
            BatteryAcRippleStep = new BatteryAcRipple { TotalAcLevelDcAverage = data.Length > 0 ? sum / data.Length : 0 },
            RippleYAxisOffset = result.NoiseFactor != null ? 1 - result.NoiseFactor.Value : 0
        };
    }
}
