/*
 * Turns one cylinder balance analysis result into quality figures and a single score capped at 1.
 * Calculate runs three independent groups in separate try blocks: ripple interval and
 * zero-crossing checks, engine speed interval statistics, and the centre of the cylinder
 * contribution ranges. A failing group leaves only its own fields at zero. CalculateScore combines
 * the figures. Both statistics types print themselves as comma-terminated CSV rows whose headers
 * come from GetColumnNames.
 */
using System;
using System.Collections;
using System.Diagnostics;
using CylinderBalance;
using Velbebex.Automotive;
using Velbebex.Automotive.DSP;
using Velbebex.Common;
using Velbebex.Common.Dsp;
using BrivaVik.Ranges;
using BrivaVik.Signals;

internal static class CylinderMetrics
{
    public struct EngineSpeedStats
    {
        public double Average;
        public double StandardDeviation;
        public double Ratio;

        public double CrossingAverage;

        public static string GetColumnNames()
        {
            // Header order matches the value order in ToString, and both end with a trailing
            // comma.
            return "EngineSpeedAverage, EngineSpeedSd, EngineSpeedDiftRatio, EngineSpeedCrossingAveragePerRevolution,";
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2}, {3},",
                Average,
                StandardDeviation,
                Ratio,
                CrossingAverage);
        }
    }


    public class AnalysisResult
    {
        public double RippleZeroCross { get; set; }

        public double RippleIntervalShift { get; set; }

        public EngineSpeedStats EngineSpeedStats { get; set; }

        public double CentreLine { get; set; }

        public static string GetColumnNames()
        {
            return "RippleZeroCrossCheck, RippleIntervalShift, CylinderContributionCentreLine,";
        }

        public override string ToString()
        {
            return string.Format("{0}, {1}, {2},",
                this.RippleZeroCross, this.RippleIntervalShift, this.CentreLine);
        }
    }

    public static AnalysisResult Calculate(CylinderBalanceAnalyzeResult res)
    {
        AnalysisResult ret = new AnalysisResult();
        try
        {
            try
            {
                ret.RippleIntervalShift = GetRippleIntervalShift(res);
                ret.RippleZeroCross = GetRippleZeroCrossCheck(res);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Info, "Exception In Ripple Interval detector : " + ex, true);
            }
            try
            {
                ret.EngineSpeedStats = EngineSpeedMetricCalculation(res);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Info, "EngineSpeedMetricCalculation : " + ex, true);
            }

            try
            {
                double[] cylC = GetCylinderEnergyContribution(res);

                // An empty contribution array yields 0 rather than a mean over nothing.
                ret.CentreLine = cylC.Length == 0 ? 0 : StatsClass.CalculateMean(CommonFilteringOpertions.ConvertDataToFloat(cylC), 0, cylC.Length);
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Info, "EngineSpeedMetricCalculation : " + ex, true);
            }

            return ret;
        }
        catch (Exception ex)
        {
            Tracer.WriteLine(TraceLevel.Info, "ResultChecking::Calculate failed " + ex, true);
        }
        return ret;

    }

    public static double CalculateScore(CylinderBalanceAnalyzeResult res)
    {
        var errors = Calculate(res);
        // cycleC peaks at 1 when CentreLine is exactly 1 and drops by the distance from 1 either
        // way, so 0.8 and 1.2 both give 0.8. With a crossing value of 0.6 and a zero-cross value
        // of 0.4, the score is 0.5 times 0.8, or 0.4.
        var cycleC = 1 - Math.Abs(1 - errors.CentreLine);
        var metric = errors.EngineSpeedStats;
        var crossMetric = metric.CrossingAverage;
        var zeroCrossMetric = errors.RippleZeroCross;
        var sig = ((crossMetric + zeroCrossMetric) / 2.0) * cycleC;
        // Missing cylinder data leaves CentreLine at 0, so cycleC and sig are 0 and the score
        // becomes half the ripple interval ratio, for example 0.5 for a ratio of 1.
        if (sig == 0)
            sig = errors.RippleIntervalShift * .5; // fallback for missing engine signal.

        return Math.Min(sig, 1.0);
    }

    static double GetRippleIntervalShift(CylinderBalanceAnalyzeResult res)
    {
        if (res.RippleTimes == null)
            return 0;
        float avg, med, sd, cv, iqr, dispersion;

        StatsClass.CalculateDistributions(SharedFunctions.ArrayDelta(res.RippleTimes), out avg, out med, out sd, out cv, out iqr, out dispersion);
        // Median over mean of the gaps between ripple times: even gaps give 1, while gaps of 10,
        // 10 and 13 give 10 / 11, about 0.91.
        return med / avg;
    }

    static double[] GetCylinderEnergyContribution(CylinderBalanceAnalyzeResult res)
    {
        // Midpoint of each cylinder's Variation range; with no cylinder data the array stays all
        // zeros at CylinderCount length.
        double[] values = new double[res.CylinderCount];
        if(res.Cylinder == null)
            return values;

        for (int i = 0; i < res.CylinderCount; i++)
        {
            var cylinder = res.Cylinder[i];
            values[i] = cylinder.Variation.Low + (cylinder.Variation.Length / 2f);
        }
        return values;
    }

    static double GetRippleZeroCrossCheck(CylinderBalanceAnalyzeResult res)
    {
        // Both the filtered signal and the ripple times are needed; otherwise the check scores 0.
        if (res.FilteredSignal != null)
        {
            if (res.RippleTimes != null)
            {
                var val = GetZeroCrossingAtTime(res.FilteredSignal, res.RippleTimes);
                return StatsClass.CalculateMean(val, 0, val.Length);
            }
        }
        return 0;
    }


    static EngineSpeedStats EngineSpeedMetricCalculation(CylinderBalanceAnalyzeResult res)
    {
        // Without cylinder detection times all statistics stay 0, which also zeroes
        // CrossingAverage in the score.
        if (res.Times == null || res.Times.Length == 0)
            return new EngineSpeedStats();
        EngineSpeedStats ret = default(EngineSpeedStats);
        var cylinderDetectDiffCrossing = SharedFunctions.ArrayDelta(res.Times);
        ret.Average = StatsClass.CalculateMean(cylinderDetectDiffCrossing, 0, cylinderDetectDiffCrossing.Length);
        ret.StandardDeviation = StatsClass.CalculateSD(cylinderDetectDiffCrossing, 0, cylinderDetectDiffCrossing.Length);
        // Spread of the gaps between Times as a percentage of their mean: a mean of 20 with a
        // deviation of 1 gives 5.
        ret.Ratio = ret.StandardDeviation / ret.Average * 100;
        var lc = res.Times;

        var EngineSpeedCrossingC = GetZeroCrossingAtTime(res.EngineSpeed, res.Times); // calculate the amount of cycles per engine reference value

        ret.CrossingAverage = StatsClass.CalculateMean(EngineSpeedCrossingC, 0, EngineSpeedCrossingC.Length);
        ret.CrossingAverage = StatsClass.CalculateMediumValue(EngineSpeedCrossingC);

        float min, max;
        StatsClass.MinMax(cylinderDetectDiffCrossing, out min, out max, 0);
        
        var rangeD = new RangeD(min, max);

        var DurationRes = new float[cylinderDetectDiffCrossing.Length];
        for (int i = 0; i< cylinderDetectDiffCrossing.Length; ++i)
        {
            DurationRes[i] = (float)(cylinderDetectDiffCrossing[i] / rangeD.High);
        }

        float[] speedCalculation = new float[lc.Length];

        for (int i = 0; i < lc.Length - 1; i++)
        {
            try
            {

                var enigneRegion = res.EngineSpeed.ConvertX(new RangeD(lc[i], lc[i + 1]));

                double diff = Math.Abs(res.EngineSpeed.Data[enigneRegion.High] - res.EngineSpeed.Data[enigneRegion.Low]);

                speedCalculation[i] = (float)diff;
            }
            catch (Exception ex)
            {
                Tracer.WriteLine(TraceLevel.Info, "ResultChecking::EngineSpeedMetricCalculation " + ex, true);
            }
            // derivative of engine signal at edge transition
        }
        return ret;
    }

    private static float[] GetZeroCrossingAtTime(SignalF signal, double[] times)
    {
        var localZeroCrossings = new ArrayList(times.Length);
        // Each pass measures the span from times[i] to times[i + 1], and the loop stops 8 entries
        // short of the end, so 8 or fewer times yield an empty array.
        for (int i = 0; i < times.Length - 8; i++)
        {
            try
            {
                int index = ((Signal)signal).ConvertX(times[i]);
                float[] arr = null;
                var sampleRange = new RangeI(index, ((Signal)signal).ConvertX(times[i + 1]));
                arr = new float[sampleRange.Length];
            
                Array.Copy(signal.Data, index, arr, 0, arr.Length);
                // The span is correlated with the two-tap kernel -1, 1 and decimated by 4. Its
                // first value is zeroed before counting, and spans left with 2 or fewer values
                // count as 0.
                arr = ProcessingFunctions.Decimate(ProcessingFunctions.Correlation(arr, new float[] { -1, 1 }), 4);
                arr[0] = 0.0f;

                localZeroCrossings.Add(arr.Length > 2 ? ProcessingFunctions.ZeroCrossingsCounterIppZCR(arr, 2) : 0.0f);

            }
            catch (IndexOutOfRangeException ex)
            {
                // A span that throws IndexOutOfRangeException is logged and skipped, so the result
                // can be shorter than the number of spans.
                Tracer.WriteLine(TraceLevel.Info, "Index ["+ i + "] " + ex, true);
            }
        }
        return (float[])localZeroCrossings.ToArray(typeof(float));
    }
}
