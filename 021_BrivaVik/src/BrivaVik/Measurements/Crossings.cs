using System.Collections.Generic;
using Converters;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace BrivaVik.Measurements
{
    ///<summary>
    ///Contains methods for finding zero-crossings, crossing of a certain threshold.
    ///</summary>
    public static class Crossings
    {
        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(short[] data, short value, CrossingTypes type)
        {
            // Two-state scan: 0 means the last level seen was at or below value, 1 means above.
            // The starting state comes from the first sample, so a signal that starts above value
            // does not report a crossing at index 0. An empty array throws.
            List<int> crossings = new List<int>();
            int state;
            if (data[0] > value)
                state = 1;
            else
                state = 0;
            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case 0:
                        // A sample equal to value never changes state, so a crossing is recorded
                        // only at the first sample strictly past value.
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                crossings.Add(i);                                
                            }
                            state = 1;
                        }
                        continue;
                    case 1:
                        if (data[i] < value)
                        {
                            if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                            {
                                crossings.Add(i);
                            }
                            state = 0;
                        }
                        continue;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/> with a <paramref name="thresholdY"/> and <paramref name="thresholdX"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdX">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(short[] data, short value, short thresholdY, int thresholdX, CrossingTypes type)
        {
            // Hysteresis scan. State 0 means inside the band value ± thresholdY, 1 means seen
            // below the band, 2 means seen above it. A crossing counts only after the signal has
            // left the band on the other side, so noise near value does not produce extra
            // crossings.
            List<int> crossings = new List<int>();
            int state = 0;
            if (data[0] < value - thresholdY)
                state = 1;
            if (data[0] > value + thresholdY)
                state = 2;

            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case 0:
                        // The signal must leave the band before the next crossing can be armed.
                        if (value - data[i] > thresholdY)
                        {
                            state = 1;
                            continue;
                        }
                        if (data[i] - value > thresholdY)
                        {
                            state = 2;
                        }
                        continue;
                    case 1:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                // Crossings closer than thresholdX samples to the last recorded
                                // one are dropped, but the state still resets.
                                if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdX < i)
                                    crossings.Add(i);
                            }
                            state = 0;
                        }
                        continue;
                    case 2:
                        // State 2 leaves the switch and is handled by the falling-edge test below
                        // it.
                        break;
                    default:
                        continue;
                }
                if (data[i] < value)
                {
                    if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                    {
                        if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdX < i)
                            crossings.Add(i);
                    }
                    state = 0;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(float[] data, float value, CrossingTypes type)
        {
            // Same two-state scan as the short overload. Tier.Low means at or below value,
            // Tier.Medium above.
            List<int> crossings = new List<int>();
            Tier state;
            if (data[0] > value)
                state = Tier.Medium;
            else
                state = Tier.Low;
            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case Tier.Low:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Medium;
                        }
                        continue;
                    case Tier.Medium:
                        if (data[i] < value)
                        {
                            if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Low;
                        }
                        continue;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="range">Range to be checked for crossings.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(float[] data, RangeI range, float value, CrossingTypes type)
        {
            // Scans only range.Low..range.High, both inclusive; the starting state is taken from
            // data[range.Low].
            List<int> crossings = new List<int>();
            Tier state;
            if (data[range.Low] > value)
                state = Tier.Medium;
            else
                state = Tier.Low;
            for (int i = range.Low; i <= range.High; ++i)
            {
                switch (state)
                {
                    case Tier.Low:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Medium;
                        }
                        continue;
                    case Tier.Medium:
                        if (data[i] < value)
                        {
                            if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Low;
                        }
                        continue;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/> with a <paramref name="thresholdX"/> and <paramref name="thresholdY"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdX">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdY">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(float[] data, float value, float thresholdX, int thresholdY, CrossingTypes type)
        {
            // Hysteresis scan. The names are swapped compared with the short version: thresholdX
            // here is the band half-width on Y, thresholdY the minimum gap in samples. Tier.High
            // means inside the band, Low below it, Medium above it.
            List<int> crossings = new List<int>();
            Tier state = Tier.High;
            if (data[0] < value - thresholdX)
                state = Tier.Low;
            if (data[0] > value + thresholdX)
                state = Tier.Medium;

            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case Tier.High:
                        if (value - data[i] > thresholdX)
                        {
                            state = Tier.Low;
                            continue;
                        }
                        if (data[i] - value > thresholdX)
                        {
                            state = Tier.Medium;
                        }
                        continue;
                    case Tier.Low:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdY < i)
                                    crossings.Add(i);
                            }
                            state = Tier.High;
                        }
                        continue;
                    case Tier.Medium:
                        // Tier.Medium falls through to the falling-edge test after the switch.
                        break;
                    default:
                        continue;
                }
                if (data[i] < value)
                {
                    if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                    {
                        if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdY < i)
                            crossings.Add(i);
                    }
                    state = Tier.High;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(double[] data, double value, CrossingTypes type)
        {
            // Two-state scan with no hysteresis, the same as the float version.
            List<int> crossings = new List<int>();
            Tier state;
            if (data[0] > value)
                state = Tier.Medium;
            else
                state = Tier.Low;
            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case Tier.Low:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Medium;
                        }
                        continue;
                    case Tier.Medium:
                        if (data[i] < value)
                        {
                            if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                            {
                                crossings.Add(i);
                            }
                            state = Tier.Low;
                        }
                        continue;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/> with a <paramref name="thresholdX"/> and <paramref name="thresholdY"/>.</summary>
        ///<param name="data">Array that contains the data.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdX">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdY">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of crossing to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static int[] Find(double[] data, double value, double thresholdX, int thresholdY, CrossingTypes type)
        {
            // Band half-width is thresholdX, minimum sample gap is thresholdY, as in the float
            // version.
            List<int> crossings = new List<int>();
            Tier state = Tier.High;
            if (data[0] < value - thresholdX)
                state = Tier.Low;
            if (data[0] > value + thresholdX)
                state = Tier.Medium;

            for (int i = 0; i < data.Length; ++i)
            {
                switch (state)
                {
                    case Tier.High:
                        if (value - data[i] > thresholdX)
                        {
                            state = Tier.Low;
                            continue;
                        }
                        if (data[i] - value > thresholdX)
                        {
                            state = Tier.Medium;
                        }
                        continue;
                    case Tier.Low:
                        if (data[i] > value)
                        {
                            if (type == CrossingTypes.Both || type == CrossingTypes.Positive)
                            {
                                if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdY < i)
                                    crossings.Add(i);
                            }
                            state = Tier.High;
                        }
                        continue;
                    case Tier.Medium:
                        break;
                    default:
                        continue;
                }
                if (data[i] < value)
                {
                    if (type == CrossingTypes.Negative || type == CrossingTypes.Both)
                    {
                        if (crossings.Count == 0 || crossings[crossings.Count - 1] + thresholdY < i)
                            crossings.Add(i);
                    }
                    state = Tier.High;
                }
            }
            return crossings.ToArray();
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Y-axis value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(Signal s, double value, CrossingTypes type)
        {
            // Picks the typed overload by the runtime signal type; SignalI and unknown types go
            // through a SignalF conversion. Results are X values, not indices.
            if (s is SignalS)
                return Find((SignalS)s, value, type);
            if (s is SignalI)
                return Find(SignalF.Convert(s), value, type);
            if (s is SignalF)
                return Find((SignalF)s, value, type);
            if (s is SignalD)
                return Find((SignalD)s, value, type);
            return Find(SignalF.Convert(s), value, type);
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="rangeX">Range in the X axis in which to search for crossings.</param>
        ///<param name="value">Y-axis value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(Signal s, RangeD rangeX, double value, CrossingTypes type)
        {
            // Every type other than SignalF is converted to SignalF, because only that type has a
            // range-limited overload.
            if (s is SignalS)
                return Find(SignalF.Convert(s), rangeX, value, type);
            if (s is SignalI)
                return Find(SignalF.Convert(s), rangeX, value, type);
            if (s is SignalF)
                return Find((SignalF)s, rangeX, value, type);
            if (s is SignalD)
                return Find(SignalF.Convert(s), rangeX, value, type);
            return Find(SignalF.Convert(s), rangeX, value, type);
        }

        ///<summary>Find the indices at which the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdX">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(Signal s, double value, double thresholdX, double thresholdY, CrossingTypes type)
        {
            // Passes thresholdY, thresholdX in that order to the short and float overloads, whose
            // parameters are declared as thresholdY, thresholdX; the double overload is declared
            // as thresholdX, thresholdY. The order must stay matched to those declarations.
            if (s is SignalS)
                return Find((SignalS)s, value, thresholdY, thresholdX, type);
            if (s is SignalI)
                return Find(SignalF.Convert(s), value, thresholdY, thresholdX, type);
            if (s is SignalF)
                return Find((SignalF)s, value, thresholdY, thresholdX, type);
            if (s is SignalD)
                return Find((SignalD)s, value, thresholdX, thresholdY, type);
            return Find(SignalF.Convert(s), value, thresholdY, thresholdX, type);
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalS s, double value, CrossingTypes type)
        {
            // Value is converted into raw sample units. A negative Y scale reverses direction in
            // raw data, so the rising and falling crossing types are swapped.
            int[] cr = Find(s.Data, s.ConvertY(value), s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                // Index to X: OffsetX + index * ScaleX. Example: index 10 with offset 2 and step
                // 0.1 gives 3.0.
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalS s, double value, double thresholdY, CrossingTypes type)
        {
            // ThresholdY is converted as a width in raw units, without the Y offset; the sample
            // gap is 0, which keeps all crossings at least one sample apart.
            int[] cr = Find(s.Data, s.ConvertY(value), (short)System.Math.Round(System.Math.Abs(thresholdY / s.ScaleY)), 0, s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdX">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalS s, double value, double thresholdY, double thresholdX, CrossingTypes type)
        {
            // The X threshold becomes a sample count, rounded. Example: 0.25 / 0.1 gives 3
            // samples.
            int[] cr = Find(s.Data, s.ConvertY(value), (short)System.Math.Round(System.Math.Abs(thresholdY / s.ScaleY)), (int)System.Math.Round(thresholdX / s.ScaleX), s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalF s, double value, CrossingTypes type)
        {
            // The raw float data is compared directly with value, so the Y scale only affects the
            // crossing direction.
            int[] cr = Find(s.Data, (float)value, s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="rangeX">Range in which to search for crossings.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalF s, RangeD rangeX, double value, CrossingTypes type)
        {
            if (!s.RangeX.Includes(rangeX))
                throw new System.ArgumentOutOfRangeException("Range is larger than signal range.");
            // UnwrapC runs before Data is read.
            s.UnwrapC();
            // X range to inclusive index range, rounded. Example: range 1..2 with offset 0 and
            // step 0.5 gives indices 2..4.
            int[] cr = Find(s.Data, RangeI.Round((rangeX - s.OffsetX) / s.ScaleX), (float)value, s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalF s, double value, double thresholdY, CrossingTypes type)
        {
            int[] cr = Find(s.Data, (float)value, (float)thresholdY, 0, s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdX">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalF s, double value, double thresholdY, double thresholdX, CrossingTypes type)
        {
            // Truncates the sample count, while the SignalS overload rounds it.
            int[] cr = Find(s.Data, (float)value, (float)thresholdY, (int)(thresholdX / s.ScaleX), s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalD s, double value, CrossingTypes type)
        {
            int[] cr = Find(s.Data, value, s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        ///<summary>Find convert from <see cref="int"/> indices to scaled 
        ///<see cref="double"/> values after finding the indices at which 
        ///the data elements have a value above or below <paramref name="value"/>.</summary>
        ///<param name="s">Signal that contains the data to find the crossings in.</param>
        ///<param name="value">Value to detect the change in  <paramref name="type"/> for.</param>
        ///<param name="thresholdY">Extra treshold on the Y axis to save false crossings.</param>
        ///<param name="thresholdX">Extra treshold on the X axis to save false crossings.</param>
        ///<param name="type">Type of value to detect.</param>
        ///<returns>Returns the list indices at <paramref name="value"/> has been crossed in the direction <paramref name="type"/>.</returns>
        public static double[] Find(SignalD s, double value, double thresholdX, double thresholdY, CrossingTypes type)
        {
            // The hysteresis scan is used; the X threshold becomes a rounded sample count.
            int[] cr = Find(s.Data, value, thresholdY, (int)System.Math.Round(thresholdX / s.ScaleX), s.ScaleY < 0 ? Convert(type) : type);
            double[] result = new double[cr.Length];
            for (int i = 0; i < result.Length; ++i)
            {
                result[i] = s.OffsetX + cr[i] * s.ScaleX;
            }
            return result;
        }

        /// <summary>
        /// Swaps rising and falling crossings, for signals with a negative Y scale. Any other value
        /// throws.
        /// </summary>
        private static CrossingTypes Convert(CrossingTypes t)
        {
            switch (t)
            {
                case CrossingTypes.Both:
                    return CrossingTypes.Both;
                case CrossingTypes.Positive:
                    return CrossingTypes.Negative;
                case CrossingTypes.Negative:
                    return CrossingTypes.Positive;
                default:
                    throw new System.ArgumentException("Invalid crossing type.");
            }
        }
    }
}
