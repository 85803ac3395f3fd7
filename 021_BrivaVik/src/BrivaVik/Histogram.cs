/*
 * Builds histograms of a signal's sample values and returns them as a SignalI. Its x axis maps
 * back to the input's value axis through ScaleX and OffsetX, and its y values are counts. Public
 * Calculate overloads dispatch on the runtime signal type (SignalS, SignalF, SignalD; any other
 * type is converted to SignalS first) and on the mode. Normal goes to the Calculate_m workers with
 * equal-width bins, and OverlappingBins goes to the Calculate_o workers with half-step overlapping
 * bins. The scaling overloads build the raw histogram first and then only adjust ScaleY and UnitY.
 */
using System;
using System.Text;

namespace BrivaVik
{
    public static class Histogram
    {
        /// <summary>
        /// EquidistantValue equals Normal, so switches on Normal also handle it.
        /// </summary>
        public enum CalculationModes
        {
            Normal,
            OverlappingBins,
            // The name SquareWave uses for the normal (equal-width) bins.
            EquidistantValue = Normal,
        }
        /// <summary>
        /// RawCounts equals Real, so the Real cases also cover it.
        /// </summary>
        public enum OutputScaling
        {
            Real,
            PercentageOfTotal,
            PercentageOfRange,
            // The name SquareWave uses for the plain counts.
            RawCounts = Real,
        }

        /// <summary>
        /// This covers the full short value range. Both percentage modes set the same scale here.
        /// </summary>
        public static Signals.Signal Calculate(Signals.Signal s, OutputScaling scaling)
        {
            Signals.Signal res = Calculate(s);
            switch (scaling)
            {
                case OutputScaling.Real:
                    break;
                case OutputScaling.PercentageOfTotal:
                case OutputScaling.PercentageOfRange:
                    // Counts are weighted by 1 / sample count; with 200 samples each count becomes
                    // 0.005.
                    res.ScaleY = 1.0 / s.Length;
                    res.UnitY = Units.StaticUnits.Percentage;
                    break;
            }
            return res;
        }
        #region for SignalS
        public static Signals.Signal Calculate(BrivaVik.Signals.SignalS s)
        {
            short[] data = s.Data;
            // There is one bin for every possible short value, so no sample is ever out of range.
            int[] res = new int[65536];
            for (int i = 0; i < data.Length; i++)
            {
                // Shifting by short.MinValue makes indices non-negative: -32768 goes to 0, 0 to
                // 32768, and 32767 to 65535.
                res[data[i] - short.MinValue]++;
            }
            // Bin i stands for raw value i + short.MinValue, so the input's y scale and offset
            // become the result's x axis.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY,
                OffsetX = s.ConvertY(short.MinValue),
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        #endregion
        #region for other signals
        /// <summary>
        /// Any signal other than SignalS is converted to SignalS before counting.
        /// </summary>
        public static Signals.Signal Calculate(Signals.Signal s)
        {
            if (s is Signals.SignalS)
            {
                return Calculate((Signals.SignalS)s);
            }
            else
            {
                return Calculate(Signals.SignalS.Convert(s));
            }
        }
        #endregion
        #region with limited range on OriginalX-value scale
        /// <summary>
        /// This defaults to Normal mode.
        /// </summary>
        public static Signals.Signal Calculate(Signals.Signal s, Ranges.RangeD rangeY, int bins)
        {
            return Calculate(s, rangeY, bins, CalculationModes.Normal);
        }
        /// <summary>
        /// Unlike the full-range overload, this one throws NotSupportedException for
        /// PercentageOfRange.
        /// </summary>
        public static Signals.Signal Calculate(Signals.Signal s, Ranges.RangeD rangeY, int bins, CalculationModes mode, OutputScaling scaling)
        {
            Signals.Signal res = Calculate(s, rangeY, bins, mode);
            switch (scaling)
            {
                case OutputScaling.Real:
                    break;
                case OutputScaling.PercentageOfTotal:
                    res.ScaleY = 1.0 / s.Length;
                    res.UnitY = Units.StaticUnits.Percentage;
                    break;
                case OutputScaling.PercentageOfRange:
                    throw new NotSupportedException();
            }
            return res;
        }
        /// <summary>
        /// Dispatch is on the runtime type, so a SignalF passed as Signal still uses the float
        /// worker.
        /// </summary>
        public static Signals.Signal Calculate(Signals.Signal s, Ranges.RangeD rangeY, int bins, CalculationModes mode)
        {
            if (s is Signals.SignalS)
            {
                return Calculate((Signals.SignalS)s, rangeY, bins, mode);
            }
            else if (s is Signals.SignalF)
            {
                return Calculate((Signals.SignalF)s, rangeY, bins, mode);
            }
            else if (s is Signals.SignalD)
            {
                return Calculate((Signals.SignalD)s, rangeY, bins, mode);
            }
            else
            {
                return Calculate(Signals.SignalS.Convert(s), rangeY, bins, mode);
            }
        }
        #region for SignalS
        /// <summary>
        /// With no mode given, SignalS goes straight to the equal-width worker.
        /// </summary>
        public static Signals.Signal Calculate(Signals.SignalS s, Ranges.RangeD rangeY, int bins)
        {
            return Calculate_m(s, rangeY, bins);
        }
        /// <summary>
        /// The default branch catches enum values outside the named members, for example ones cast
        /// from an int.
        /// </summary>
        public static Signals.Signal Calculate(Signals.SignalS s, Ranges.RangeD rangeY, int bins, CalculationModes mode)
        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return Calculate_m(s, rangeY, bins);
                case CalculationModes.OverlappingBins:
                    return Calculate_o(s, rangeY, bins);
                default:
                    throw new ArgumentException("Unknown histogram calculation mode: " + mode.ToString() + "!", "mode");
            }
        }
        #endregion
        #region for SignalF
        public static Signals.Signal Calculate(Signals.SignalF s, Ranges.RangeD rangeY, int bins, CalculationModes mode)
        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return Calculate_m(s, rangeY, bins);
                case CalculationModes.OverlappingBins:
                    return Calculate_o(s, rangeY, bins);
                default:
                    throw new ArgumentException("Unknown histogram calculation mode: " + mode.ToString() + "!", "mode");
            }
        }
        #endregion
        #region for SignalD
        public static Signals.Signal Calculate(Signals.SignalD s, Ranges.RangeD rangeY, int bins, CalculationModes mode)
        {
            switch (mode)
            {
                case CalculationModes.Normal:
                    return Calculate_m(s, rangeY, bins);
                case CalculationModes.OverlappingBins:
                    return Calculate_o(s, rangeY, bins);
                default:
                    throw new ArgumentException("Unknown histogram calculation mode: " + mode.ToString() + "!", "mode");
            }
        }
        #endregion
        #endregion
        // -------- workers below ----------
        #region basic worker functions
        private static Signals.Signal Calculate_m(Signals.SignalS s, Ranges.RangeD rangeY, int bins)
        {
            // normal calculation (old method)
            // there are two width parameters, total with is bins, individual bin width is bins / width
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeS targetRangeS = s.ConvertY(rangeY);
            // rangeY is in physical units and is converted into a raw short range before any
            // sample is tested.
            short minY = targetRangeS.Low;
            short[] data = s.Data;
            int[] res = new int[bins];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeS.Includes(data[i]))
                {
                    // This uses integer arithmetic, so the division truncates. For example, with
                    // minY 0, Length 99 and 10 bins, a sample of 57 gives 57*10/100 = 5.
                    int index = ((int)data[i] - minY) * bins / (targetRangeS.Length + 1);
                    res[index]++;
                }
            }
            // Each output step covers (Length + 1) / bins raw units converted by the input's
            // ScaleY, so it is the bin width in physical units.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeS.Length + 1) / bins,
                OffsetX = s.OffsetY + s.ConvertY(minY),
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        private static Signals.Signal Calculate_m(Signals.SignalF s, Ranges.RangeD rangeY, int bins)
        {
            // normal calculation (old method)
            // there are two width parameters, total with is bins, individual bin width is bins / width
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeF targetRangeF = (Ranges.RangeF)rangeY;
            // Unlike SignalS, the range is applied straight to the stored float values, with no
            // ConvertY.
            Single minY = targetRangeF.Low;
            Single[] data = s.Data;
            int[] res = new int[bins];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeF.Includes(data[i]))
                {
                    // Truncating keeps bin edges aligned and a value at the top of the range
                    // inside the last bin.
                    int index = (int)Math.Floor((double)((data[i] - minY) * bins / (targetRangeF.Length + 1.0f)));
                    res[index]++;
                }
            }
            // The x origin is the range's low end plus the input's y offset.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeF.Length + 1) / bins,
                OffsetX = s.OffsetY + minY,
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        private static Signals.Signal Calculate_m(Signals.SignalD s, Ranges.RangeD rangeY, int bins)
        {
            // normal calculation (old method)
            // there are two width parameters, total with is bins, individual bin width is bins / width
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeD targetRangeD = rangeY;
            // As with floats, the range is compared directly with the stored doubles.
            double minY = targetRangeD.Low;
            double[] data = s.Data;
            int[] res = new int[bins];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeD.Includes(data[i]))
                {
                    // For example, with Low 0, Length 9 and 5 bins, a value of 3.7 gives 3.7*5/10
                    // = 1.85, which floors to bin 1.
                    int index = (int)Math.Floor((double)((data[i] - minY) * bins / (targetRangeD.Length + 1.0)));
                    res[index]++;
                }
            }
            // The bin width in x is ScaleY * (Length + 1) / bins; for Length 9 and 5 bins that is
            // 2 * ScaleY.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeD.Length + 1) / bins,
                OffsetX = s.OffsetY + minY,
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        private static Signals.Signal Calculate_o(Signals.SignalS s, Ranges.RangeD rangeY, int bins)
        {
            // calculate in overlapping bins (new method)
            // there are two width parameters, total with is bins, individual bin width is 0.5*(bins - 1)
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeS targetRangeS = s.ConvertY(s.TotalRangeY.Intersection(rangeY));
            // The requested range is first clipped to the signal's total y range and then
            // converted to raw shorts.
            short minY = targetRangeS.Low;
            short[] data = s.Data;
            // This array has 2*bins+1 slots, while the float and double workers use 2*bins-1.
            int[] res = new int[bins + bins + 1];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeS.Includes(data[i]))
                {
                    // Each position is measured in half-bin steps, so with minY 0, Length 9 and 5
                    // bins a sample of 4 gives 4*10/10 = 4.0.
                    float index1f = ((float)data[i] - (float)minY) * (bins + bins) / (targetRangeS.Length + 1);
                    // Math.Round on a double rounds midpoints to even by default, so 2.5 becomes 2
                    // and 3.5 becomes 4.
                    int index1 = (int)Math.Round((double)index1f);     
                    int index2 = index1 - 1;
                    // The second slot is the neighbour on the side where the exact position lies.
                    // 4.3 counts in slots 4 and 5, 4.7 in 5 and 4, and an exact 4.0 in 4 and 5.
                    if (index1f >= index1) index2 = index1 + 1;
                    try
                    {
                        // Slots that fall outside the array are skipped, so a sample near an edge
                        // may add only one count instead of two.
                        if (index1 >= 0 && index1 < res.Length) res[index1]++;
                        if (index2 >= 0 && index2 < res.Length) res[index2]++;
                    }
                    catch
                    {
                    }
                }                
            }
            // The slot spacing divides the range by 2*bins-1, not by the slot count.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeS.Length + 1) / (bins + bins - 1),
                OffsetX = s.OffsetY + s.ConvertY(minY),
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        private static Signals.Signal Calculate_o(Signals.SignalF s, Ranges.RangeD rangeY, int bins)
        {
            // calculate in overlapping bins (new method)
            // there are two width parameters, total with is bins, individual bin width is 0.5*(bins - 1)
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeF targetRangeF = (Ranges.RangeF)rangeY;
            Single minY = targetRangeF.Low;
            Single[] data = s.Data;
            // With 5 bins there are 9 slots, indices 0 to 8. A position that rounds to 10 adds no
            // count.
            int[] res = new int[bins + bins - 1];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeF.Includes(data[i]))
                {
                    // The float position is computed in single precision before rounding.
                    Single index1f = ((data[i] - minY) * (bins + bins) / (targetRangeF.Length + 1.0f));
                    int index1 = (int)Math.Round((double)index1f);     
                    int index2 = index1 - 1;
                    if (index1f >= index1) index2 = index1 + 1;
                    try
                    {
                        if (index1 >= 0 && index1 < res.Length) res[index1]++;
                        if (index2 >= 0 && index2 < res.Length) res[index2]++;
                    }
                    catch
                    {
                    }
                }                
            }
            // The x origin is the range low plus the input's y offset, the same as in the float
            // Calculate_m.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeF.Length + 1) / (bins + bins - 1),
                OffsetX = s.OffsetY + minY,
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        private static Signals.Signal Calculate_o(Signals.SignalD s, Ranges.RangeD rangeY, int bins)
        {
            // calculate in overlapping bins (new method)
            // there are two width parameters, total with is bins, individual bin width is 0.5*(bins - 1)
            // bins are centered on actual y-values, edges are at actual y-value +-0.5
            Ranges.RangeD targetRangeD = rangeY;
            double minY = targetRangeD.Low;
            double[] data = s.Data;
            // The double worker uses the same slot layout as the float worker: 2*bins-1 slots.
            int[] res = new int[bins + bins - 1];
            for (int i = 0; i < data.Length; i++)
            {
                if (targetRangeD.Includes(data[i]))
                {
                    double index1f = ((data[i] - minY) * (bins + bins) / (targetRangeD.Length + 1.0));
                    // This is a double position rounded to the nearest slot, with midpoints going
                    // to even.
                    int index1 = (int)Math.Round(index1f);     
                    int index2 = index1 - 1;
                    if (index1f >= index1) index2 = index1 + 1;
                    try
                    {
                        if (index1 >= 0 && index1 < res.Length) res[index1]++;
                        if (index2 >= 0 && index2 < res.Length) res[index2]++;
                    }
                    catch
                    {
                    }
                }                
            }
            // Each sample normally adds 2 to the total count, so the raw totals are about twice
            // the sample count.
            return new Signals.SignalI(res)
            {
                ScaleX = s.ScaleY * (targetRangeD.Length + 1) / (bins + bins - 1),
                OffsetX = s.OffsetY + minY,
                ScaleY = 1.0,
                OffsetY = 0.0,
            };
        }
        #endregion
    }
}
