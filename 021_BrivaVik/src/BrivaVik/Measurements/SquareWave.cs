/*
 * Estimates the two levels of a square-wave-like signal from value histograms. Any signal is first
 * converted to SignalS. A coarse 10-bin histogram locates candidate peaks, and when exactly two
 * are found, a 30-bin histogram refines each one. Otherwise a fallback takes the two tallest
 * coarse peaks under count limits, and RangeD.NaN is returned when neither case applies.
 */
using System;

using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Measurements
{
    ///<summary>This class helps with the signal processing and analysis of square-wave
    ///like signals</summary>
    public static class SquareWave
    {
        public static RangeD GetRange(Signal s)
        {
            if (s is SignalS)
                return GetRange((SignalS)s);
            return GetRange(SignalS.Convert(s));
        }

        ///<summary>Finds the low and high levels of a square-wave like signal</summary>
        ///<param name="s">The signal to analyze</param>
        public static RangeD GetRange(SignalS s)
        {
            // Widens the Y range by 5% of its length on each side, so 0..100 becomes -5..105, with
            // length 110.
            RangeD range = new RangeD(
                s.RangeY.Low - s.RangeY.Length * .05,
                s.RangeY.High + s.RangeY.Length * .05);
            SignalF histogram = SignalF.Convert(
                Histogram.Calculate(s, range, 10, Histogram.CalculationModes.EquidistantValue, Histogram.OutputScaling.RawCounts));
            Signal house = Histogram.Calculate(s, range, 30, Histogram.CalculationModes.EquidistantValue, Histogram.OutputScaling.RawCounts);
            PointD[] maxima = TurningPoints.FindMaxima(histogram, 0.15);
            if (maxima.Length == 2)
            {
                // Searches the fine histogram only within ±range.Length/16 of the coarse peak,
                // clipped to the histogram's X range; for length 110 that window is ±6.875.
                double low = TurningPoints.FindMaximum(house, house.RangeX.Intersection(
                    new RangeD(maxima[0].X - range.Length / 16, maxima[0].X + range.Length / 16))).X;
                double high = TurningPoints.FindMaximum(house, house.RangeX.Intersection(
                    new RangeD(maxima[1].X - range.Length / 16, maxima[1].X + range.Length / 16))).X;
                return new RangeD(low, high);
            }
            else if (maxima.Length == 1 && maxima[0].Y > 5)
            {
                // Peaks are sorted by count, so the returned range passes the taller peak's X
                // first.
                PointD[] maxima2 = ArrayTools.Sort(TurningPoints.FindMaxima(histogram), PointD.Comparisons.ByYDescending);
                if (maxima2.Length >= 2 && maxima2[1].Y + maxima2[0].Y > 15)
                {
                    if (maxima2.Length == 2)
                    {
                        return new RangeD(maxima2[0].X, maxima2[1].X);
                    }
                    else if (maxima2[2].Y < 6)
                    {
                        return new RangeD(maxima2[0].X, maxima2[1].X);
                    }
                }
            }
            return RangeD.NaN;
        }
    }
}
