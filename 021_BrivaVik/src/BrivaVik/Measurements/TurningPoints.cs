/*
 * Locates turning points in sampled signals: the largest or smallest sample inside an X range,
 * every local peak or trough, and mixed lists of both. Entry points take a base Signal or an X
 * range and take the range from the signal's RangeX. X bounds become sample indexes through
 * OffsetX and ScaleX, or through ConvertX, and then a scan runs over the raw Data array. The index
 * and value it finds are mapped back to X and Y coordinates. Calls on the base type are routed by
 * runtime type to typed overloads, and some types are first converted with SignalD.Convert or
 * SignalF.Convert. Extreme searches are linear scans that keep the first of equal values, while
 * peaks and troughs come from small slope-tracking state machines; nothing is kept between calls.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Text;
using BrivaVik.Signals;
using System.Drawing;


namespace BrivaVik.Measurements
{
    /// <summary>
    /// Holds no fields. The only nested type is the ScanState enum, which only FindMinima uses.
    /// </summary>
    public static class TurningPoints
    { 
        #region FindMaximum
        /// <summary>
        /// Find the maximum over the whole range of a signal.
        /// </summary>
        /// <param name="s">A Signal object.</param>
        /// <returns>The coordinates of the maximum.</returns>
        public static PointD FindMaximum(BrivaVik.Signals.Signal s)
        {
            // Searches the signal's own RangeX, going through the range overload to the
            // runtime-type routing below.
            return FindMaximum(s, s.RangeX);
        }
        /// <summary>
        /// Find the maximum within a range
        /// </summary>
        /// <param name="s">A Signal.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the maximum.</returns>
        public static PointD FindMaximum(Signal s, Ranges.RangeD rangeX)
        {
            return FindMaximum(s, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the maximum within a range.
        /// </summary>
        /// <param name="signal">SignalRS</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the maximum.</returns>
        public static PointD FindMaximum(SignalRS signal, Ranges.RangeD rangeX)
        {
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the maximum within a range.
        /// </summary>
        /// <param name="signal">SignalRS</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the maximum.</returns>
        public static PointD FindMaximum(SignalRS signal, double start, double end)
        {
            short maxs; int maxi;
            // X bounds become indexes by subtracting OffsetX, dividing by ScaleX and casting to
            // int, which truncates toward zero. With OffsetX 10 and ScaleX 0.5, start 12.3 gives
            // 4.6 and so index 4. Neither index is clamped, so a bound outside the data fails at
            // the array access.
            FindMaximum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), 
                        (int)((end - signal.OffsetX) / signal.ScaleX), out maxs, out maxi);
            // The found index is mapped back onto the sample grid, not onto the requested start.
            // In the example above, index 4 gives X = 10 + 4 * 0.5 = 12. A stored value of 200
            // with OffsetY 1 and ScaleY 0.01 gives Y = 3.
            return new PointD(signal.OffsetX + maxi * signal.ScaleX, signal.OffsetY + maxs * signal.ScaleY);
        }
        /// <summary>
        /// Each element is a range and only its High is compared, so the result is the largest
        /// upper bound. Despite its name, min receives that largest High and i receives its index.
        /// </summary>
        public static void FindMaximum(Ranges.RangeS[] a, int start, int end, out short min, out int i)
        {
            min = a[start].High;
            i = start;
            // Both ends are inclusive. A later High replaces the current one only when it is
            // strictly larger, so equal maxima keep the earliest index. The first pass compares
            // a[start] with itself and changes nothing.
            for (int x = start; x <= end; x++)
            {
                if (min.CompareTo(a[x].High) < 0)
                {
                    min = a[x].High;
                    i = x;
                }
            }
        }
        /// <summary>
        /// The tests run in the order written. SignalS, SignalI, SignalF and SignalD go to their
        /// typed overloads. SignalSB, SignalB, SignalUS and any other type are first turned into a
        /// SignalD by SignalD.Convert, so they take the SignalD path with its bound checks.
        /// </summary>
        public static PointD FindMaximum(Signal s, double start, double end)
        {
            if (s is SignalSB)
                return FindMaximum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalB)
                return FindMaximum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalS)
                return FindMaximum((SignalS)s, start, end);
            else if (s is SignalUS)
                return FindMaximum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalI)
                return FindMaximum((SignalI)s, start, end);
            else if (s is SignalF)
                return FindMaximum((SignalF)s, start, end);
            else if (s is SignalD)
                return FindMaximum((SignalD)s, start, end);
            else
                return FindMaximum(BrivaVik.Signals.SignalD.Convert(s), start, end);
        }
        public static PointD FindMaximum(SignalS signal)
        {
            // The explicit check raises ArgumentNullException naming the parameter before RangeX
            // is read.
            if (signal == null)
                throw new ArgumentNullException("signal");

            Ranges.RangeD rangeX = signal.RangeX;
            // The search spans the signal's own RangeX; its Low and High are passed as the start
            // and end X values.
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }
        public static PointD FindMaximum(SignalS signal, double start, double end)
        {
            short maxValue; int index;
            // Uses the same truncating, unclamped conversion as the SignalRS overload, so both X
            // bounds must map to indexes inside Data.
            FindMaximum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out maxValue, out index);
            return new PointD(signal.OffsetX + index * signal.ScaleX, signal.OffsetY + maxValue * signal.ScaleY);
        }
        public static PointD FindMaximum(SignalI signal)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            Ranges.RangeD rangeX = signal.RangeX;
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }
        public static PointD FindMaximum(SignalI signal, double start, double end)
        {
            int maxValue, index;
            // Int samples take the generic array scan with T = int, and the result is scaled and
            // offset the same way as the short case.
            FindMaximum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out maxValue, out index);
            return new PointD(signal.OffsetX + index * signal.ScaleX, signal.OffsetY + maxValue * signal.ScaleY);
        }
        public static PointD FindMaximum(SignalF signal)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            Ranges.RangeD rangeX = signal.RangeX;
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }
        public static PointD FindMaximum(SignalF signal, double start, double end)
        {
            float maxValue;
            int index;
            // This path and its FindMinimum twin clamp the indexes to 0 and Data.Length - 1 before
            // scanning. With OffsetX 0, ScaleX 1 and 100 samples, start -5 and end 250 scan
            // indexes 0 to 99. The clamp is applied to the double before the cast.
            FindMaximum(signal.Data, (int)Math.Max((start - signal.OffsetX) / signal.ScaleX, 0),
                                     (int)Math.Min((end - signal.OffsetX) / signal.ScaleX, signal.Data.Length - 1),
                                     out maxValue, out index);
            // Y is the raw maximum times ScaleY, without OffsetY, unlike the short and int
            // overloads.
            return new PointD(signal.OffsetX + index * signal.ScaleX, maxValue * signal.ScaleY);
        }
        public static PointD FindMaximum(SignalD signal)
        {
            if (signal == null)
                throw new ArgumentNullException("signal");

            Ranges.RangeD rangeX = signal.RangeX;
            return FindMaximum(signal, rangeX.Low, rangeX.High);
        }
        public static PointD FindMaximum(SignalD signal, double start, double end)
        {
            // Bounds are checked before any read. A start beyond end gives ArgumentException. A
            // start index below 0, or an end index at or past Data.Length, gives
            // ArgumentOutOfRangeException naming that bound.
            if (start > end)
                throw new ArgumentException("'start' > 'end'");

            if (signal.ConvertX(start) < 0)
                throw new ArgumentOutOfRangeException("start");

            if (signal.ConvertX(end) >= signal.Data.Length)
                throw new ArgumentOutOfRangeException("end");

            double maxValue;
            int index;
            // Indexes come from ConvertX rather than the inline division used by the other typed
            // overloads. ConvertX therefore decides the rounding, and the checks above test
            // exactly the indexes scanned.
            FindMaximum(signal.Data, signal.ConvertX(start), signal.ConvertX(end), out maxValue, out index);
            // As in the float case, Y is the value times ScaleY with no OffsetY added.
            return new PointD(signal.OffsetX + index * signal.ScaleX, maxValue * signal.ScaleY);
        }
        /// <summary>
        /// The Highs are first copied into a new array by LINQ, and the whole array is scanned. An
        /// empty list gives an empty array, and the scan's read of element 0 then throws
        /// IndexOutOfRangeException.
        /// </summary>
        public static void FindMaximum<T>(IList<Ranges.IRange<T>> a, out T min, out int i) where T : IComparable, IComparable<T>, IEquatable<T>
        {
            // As for RangeS[], only High is compared: the out parameter named min carries the
            // largest upper bound, and ties keep the first index.
            FindMaximum(a.Select(r => r.High).ToArray(), out min, out i);
        }
        public static void FindMaximum<T>(T[] a, out T max, out int i) where T : System.IComparable
        {
            // Covers the whole array by passing 0 and Length - 1. An empty array makes end -1, but
            // a[0] is still read before the loop and throws.
            FindMaximum(a, 0, a.Length - 1, out max, out i);
        }
        /// <summary>
        /// A linear scan over an inclusive index range using T's non-generic CompareTo. Only a
        /// strictly larger later value replaces the current one, so ties keep the first index. For
        /// {2, 5, 5, 1} with start 0 and end 3, the result is 5 at index 1.
        /// </summary>
        public static void FindMaximum<T>(T[] a, int start, int end, out T max, out int i) where T : System.IComparable
        {
            max = a[start];
            i = start;
            for (int x = start; x <= end; x++)
            {
                // For float and double elements, CompareTo orders NaN below every number. A NaN
                // therefore stays as the maximum only when every sample in the range is NaN.
                if (max.CompareTo(a[x]) < 0)
                {
                    max = a[x];
                    i = x;
                }
            }
        }
        #endregion

        #region FindMinimum
        /// <summary>
        /// Find the minimum over the whole range of a signal.
        /// </summary>
        /// <param name="s">A Signal object.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(Signal s)
        {
            // Searches the signal's own RangeX, going through the range overload to the
            // runtime-type routing.
            return FindMinimum(s, s.RangeX);
        }
        /// <summary>
        /// Find the minimum over the given range.
        /// </summary>
        /// <param name="s">A Signal object.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(Signal s, Ranges.RangeD rangeX)
        {
            return FindMinimum(s, rangeX.Low, rangeX.High);
        }


        /// <summary>
        /// Uses the same type routing as FindMaximum: short, int, float and double signals keep
        /// their typed overloads, and every other type goes through SignalD.Convert. Here the
        /// SignalD minimum overload runs no bound checks, so converted signals get none either.
        /// </summary>
        public static PointD FindMinimum(Signal s, double start, double end)
        {
            if (s is SignalSB)
                return FindMinimum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalB)
                return FindMinimum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalS)
                return FindMinimum((SignalS)s, start, end);
            else if (s is SignalUS)
                return FindMinimum(BrivaVik.Signals.SignalD.Convert(s), start, end);
            else if (s is SignalI)
                return FindMinimum((SignalI)s, start, end);
            else if (s is SignalF)
                return FindMinimum((SignalF)s, start, end);
            else if (s is SignalD)
                return FindMinimum((SignalD)s, start, end);
            else
                return FindMinimum(BrivaVik.Signals.SignalD.Convert(s), start, end);
        }

        /// <summary>
        /// Find the minimum between two X values of a SignalS.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalS signal, Ranges.RangeD rangeX)
        {
            // Unpacks the range into its Low and High X bounds and continues with the start/end
            // overload.
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the minimum between two X values of a SignalS.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalS signal, double start, double end)
        {
            short minValue;
            int index;
            // A truncating, unclamped index conversion. OffsetX 0 and ScaleX 2 turn start 5 and
            // end 9 into indexes 2 and 4, and the inclusive scan then covers indexes 2, 3 and 4.
            FindMinimum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out minValue, out index);
            // X is rebuilt from the found index, so it lies on the sample grid. Y adds OffsetY to
            // the scaled short.
            return new PointD(signal.OffsetX + index * signal.ScaleX, signal.OffsetY + minValue * signal.ScaleY);
        }
        /// <summary>
        /// Find the Minimum within a range.
        /// </summary>
        /// <param name="signal">SignalRS</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalRS signal, Ranges.RangeD rangeX)
        {
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the Minimum within a range.
        /// </summary>
        /// <param name="signal">SignalRS</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalRS signal, double start, double end)
        {
            short mins; int mini;
            // Applies the same index mapping as the SignalS case to the SignalRS data, and
            // rebuilds X and Y from the index and value found in the same way.
            FindMinimum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out mins, out mini);
            return new PointD(signal.OffsetX + mini * signal.ScaleX, signal.OffsetY + mins * signal.ScaleY);
        }

        /// <summary>
        /// Find the minimum between two X values of an int signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalI signal, Ranges.RangeD rangeX)
        {
            // Unpacks the range and continues with the int start/end overload.
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the minimum between two X values of an int signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalI signal, double start, double end)
        {
            int minValue;
            int index;
            // Int data take the generic array scan; as elsewhere, a tie keeps the earliest index.
            FindMinimum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out minValue, out index);
            return new PointD(signal.OffsetX + index * signal.ScaleX, signal.OffsetY + minValue * signal.ScaleY);
        }


        /// <summary>
        /// Find the minimum between two X values of a float signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalF signal, Ranges.RangeD rangeX)
        {
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the minimum between two X values of a float signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalF signal, double start, double end)
        {
            float minValue;
            int index;
            // Indexes are clamped before the scan, as in the float FindMaximum. A start below
            // OffsetX begins at index 0, and an end past the last sample stops at Data.Length - 1.
            FindMinimum(signal.Data, (int)Math.Max((start - signal.OffsetX) / signal.ScaleX, 0),
                                     (int)Math.Min((end - signal.OffsetX) / signal.ScaleX, signal.Data.Length - 1), 
                                     out minValue, out index);
            // OffsetY is not added here; Y is the raw minimum times ScaleY.
            return new PointD(signal.OffsetX + index * signal.ScaleX, minValue * signal.ScaleY);
        }

        /// <summary>
        /// Find the minimum between two X values of a double signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="rangeX">The range to search within.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalD signal, Ranges.RangeD rangeX)
        {
            // Unpacks the range and continues with the double start/end overload.
            return FindMinimum(signal, rangeX.Low, rangeX.High);
        }
        /// <summary>
        /// Find the minimum between two X values of a double signal.
        /// </summary>
        /// <param name="signal">A signal.</param>
        /// <param name="start">Start of range in X values.</param>
        /// <param name="end">End of range in X-values.</param>
        /// <returns>The coordinates of the minimum.</returns>
        public static PointD FindMinimum(SignalD signal, double start, double end)
        {
            double min;
            int index;
            // Unlike the double FindMaximum, this runs no range checks and no clamping. Bounds are
            // truncated to indexes, and an index outside Data fails at the first array read.
            FindMinimum(signal.Data, (int)((start - signal.OffsetX) / signal.ScaleX), (int)((end - signal.OffsetX) / signal.ScaleX), out min, out index);
            // Y is the minimum times ScaleY with no OffsetY, matching the float case.
            return new PointD(signal.OffsetX + index * signal.ScaleX, min * signal.ScaleY);
        }
        #region Minimum
        /// <summary>
        /// Find the minimum of an array of ranges.
        /// </summary>
        /// <param name="a">The data to search.</param>
        /// <param name="min">The minimum value.</param>
        /// <param name="i">The index of the minimum.</param>
        public static void FindMinimum(Ranges.RangeS[] a, out short min, out int i)
        {
            // Scans indexes 0 to Length - 1. Only each range's Low takes part, so the result is
            // the smallest lower bound.
            FindMinimum(a, 0, a.Length - 1, out min, out i);
        }
        public static void FindMinimum(Ranges.RangeS[] a, int start, int end, out short min, out int i)
        {
            min = a[start].Low;
            i = start;

            for (int x = start; x <= end; x++)
            {
                // A later Low replaces the current one only when it is strictly smaller, so equal
                // minima keep the first index. For Lows {4, 1, 1, 3}, min is 1 at index 1.
                if (min.CompareTo(a[x].Low) > 0)
                {
                    min = a[x].Low;
                    i = x;
                }
            }
        }

        #endregion

        #region Generic Minimum

        public static void FindMinimum<T>(IList<Ranges.IRange<T>> a, out T min, out int i)
                where T : IComparable, IComparable<T>, IEquatable<T>
        {
            // Uses Count because the input is an IList. An empty list leaves end at -1, yet a[0]
            // is still read before the loop.
            FindMinimum(a, 0, a.Count - 1, out min, out i);
        }
        public static void FindMinimum<T>(IList<Ranges.IRange<T>> a, int start, int end, out T min, out int i) where T : System.IComparable, System.IComparable<T>, System.IEquatable<T>
        {
            min = a[start].Low;
            i = start;

            for(int x = start; x <= end; x ++)
            {
                // Compares each element's Low through T's CompareTo. Only a strictly smaller Low
                // moves the index, so the earliest of equal lows wins.
                if (min.CompareTo(a[x].Low) > 0)
                {
                    min = a[x].Low;
                    i = x;
                }
            }
        }
        public static void FindMinimum<T>(T[] a, out T min, out int i) where T : System.IComparable
        {
            // Scans the whole array. As with the other whole-array calls, an empty array fails at
            // the read of a[0].
            FindMinimum(a, 0, a.Length - 1, out min, out i);
        }

        public static void FindMinimum<T>(T[] a, int start, int end, out T min, out int i) where T : System.IComparable
        {
            min = a[start];
            i = start;

            for(int x = start; x <= end; x ++)
            {
                // For float and double elements, NaN compares below every number. The first NaN in
                // the range becomes the minimum and then stays, because NaN never compares greater
                // than a later value.
                if (min.CompareTo(a[x]) > 0)
                {
                    min = a[x];
                    i = x;
                }
            }
        }
        #endregion

        #endregion

        #region FindMaxima
        /// <summary>
        /// Find all maxima.
        /// </summary>
        /// <param name="s">A Signal.</param>
        /// <returns>The maxima coordinates (simple maxima only.)</returns>
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s)
        {
            // The default limit is float.MinValue, so a peak is kept whenever its raw sample is
            // greater than that value.
            return FindMaxima(s, float.MinValue);
        }
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s, Ranges.RangeD rangeX)
        {
            return FindMaxima(s, rangeX, float.MinValue);
        }
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s, double start, double end)
        {
            return FindMaxima(s, start, end, float.MinValue);
        }

        /// <summary>
        /// Find all maxima.
        /// </summary>
        /// <param name="s">A Signal.</param>
        /// <param name="minValue">Return only maxima greater than this limit</param>
        /// <returns>The maxima coordinates (simple maxima only.)</returns>
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s, double minValue)
        {
            // Searches the signal's own RangeX with the given limit.
            return FindMaxima(s, s.RangeX, minValue);
        }
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s, Ranges.RangeD rangeX, double minValue)
        {
            return FindMaxima(s, rangeX.Low, rangeX.High, minValue);
        }
        /// <summary>
        /// Each recognised type is cast and passed to its typed overload with the same bounds and
        /// limit. Any other type is converted with SignalD.Convert first.
        /// </summary>
        public static PointD[] FindMaxima(BrivaVik.Signals.Signal s, double start, double end, double minValue)
        {
            if (s is SignalSB)
                return FindMaxima((SignalSB)s, start, end, minValue);
            else if (s is SignalB)
                return FindMaxima((SignalB)s, start, end, minValue);
            else if (s is SignalS)
                return FindMaxima((SignalS)s, start, end, minValue);
            else if (s is SignalUS)
                return FindMaxima((SignalUS)s, start, end, minValue);
            else if (s is SignalI)
                return FindMaxima((SignalI)s, start, end, minValue);
            else if (s is SignalF)
                return FindMaxima((SignalF)s, start, end, minValue);
            else if (s is SignalD)
                return FindMaxima((SignalD)s, start, end, minValue);
            else
                return FindMaxima(BrivaVik.Signals.SignalD.Convert(s), start, end, minValue);
        }

        /// <summary>
        /// Returns PointF rather than PointD and uses the signal's own RangeX.
        /// </summary>
        public static PointF[] FindMaxima(SignalS s, double minValue)
        {
            return FindMaxima(s, s.RangeX, minValue);
        }
        /// <summary>
        /// X comes from ConvertX and Y from OffsetY + sample * ScaleY, both cast to float. The
        /// minValue test is applied to the raw short sample before scaling.
        /// </summary>
        public static PointF[] FindMaxima(BrivaVik.Signals.SignalS s, Ranges.RangeD rangeX, double minValue)
        {
            List<PointF> plf = new List<PointF>();
            // Range bounds become sample indexes through ConvertX. The scan reads Data[start + 1]
            // first and up to Data[end], so both must lie inside Data.
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            // Mode 0 means rising, 1 means a peak was just passed, and 2 means falling. Starting
            // in falling mode when the first step goes down keeps the range start from being
            // reported. From mode 0, that first drop would record index start one iteration later.
            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            // A peak is written one iteration after the fall is seen, at index x - 1, so a fall
            // first seen at x = end - 1 produces no point. For {1, 3, 2, 4, 0} over indexes 0 to
            // 4: x = 1 sees 3→2 and sets mode 1, and x = 2 records index 1. The step 2→4 is never
            // tested, so index 3 is not reported.
            for (int x = start; x < end; x++)
            {
                switch(mode)
                {
                    case 0: // rising mode
                        // Equal neighbours change no mode, so a flat top is reported at its last
                        // sample before the drop. For {1, 3, 3, 2}, the peak is index 2.
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // The threshold is strict and tested against the raw sample, so with
                        // minValue 100 a peak of exactly 100 is dropped.
                        if (s.Data[x - 1] > minValue)
                            plf.Add(new PointF((float)s.ConvertX(x - 1), (float)(s.OffsetY + s.Data[x - 1] * s.ScaleY)));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static PointD[] FindMaxima(SignalF s)
        {
            return FindMaxima(s, s.RangeX);
        }
        /// <summary>
        /// Takes no threshold and stores the raw float as Y, without ScaleY or OffsetY; X still
        /// comes from ConvertX.
        /// </summary>
        public static PointD[] FindMaxima(SignalF s, Ranges.RangeD rangeX)
        {
            List<PointD> plf = new List<PointD>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // x - 1 is the last sample before the fall, the same position rule as in
                        // the short overload.
                        plf.Add(new PointD(s.ConvertX(x - 1), s.Data[x - 1]));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }

        public static PointD[] FindMaxima(SignalF s, double minValue)
        {
            return FindMaxima(s, s.RangeX, minValue);
        }

        /// <summary>
        /// The thresholded float overload; Y is again the raw sample, and minValue is tested
        /// against that same raw value.
        /// </summary>
        public static PointD[] FindMaxima(SignalF s, Ranges.RangeD rangeX, double minValue)
        {
            List<PointD> plf = new List<PointD>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            // Unlike the other peak scans, this loop includes end, and each slope test first
            // checks x + 1 < Data.Length. A range ending at the last sample never reads past Data.
            // A fall first seen at end - 1 is still recorded, at x = end.
            for (int x = start; x <= end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (x + 1 < s.Data.Length && s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // A strict test against the raw float: only peaks above minValue are
                        // returned.
                        if (s.Data[x - 1] > minValue)
                            plf.Add(new PointD(s.ConvertX(x - 1), s.Data[x - 1]));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (x + 1 < s.Data.Length && s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static PointD[] FindMaxima(SignalD s, double minValue)
        {
            return FindMaxima(s, s.RangeX, minValue);
        }
        /// <summary>
        /// Y is scaled and offset as in the short overload, while minValue is still compared with
        /// the raw sample.
        /// </summary>
        public static PointD[] FindMaxima(SignalD s, Ranges.RangeD rangeX, double minValue)
        {
            List<PointD> plf = new List<PointD>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            // An exclusive end, as in the short and float peak scans, so the last fall to be
            // recorded must be seen by x = end - 2.
            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        if (s.Data[x - 1] > minValue)
                            plf.Add(new PointD(s.ConvertX(x - 1), s.OffsetY + s.Data[x - 1] * s.ScaleY));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }

        public static int[] FindMaximaX(float[] a)
        {
            // Works on a bare float array and returns indexes, not X values. It needs at least two
            // elements, because a[start + 1] is read first.
            return FindMaximaX(a, 0, a.Length - 1);
        }
        public static int[] FindMaximaX(float[] a, int start, int end)
        {
            List<int> plf = new List<int>();

            // The limit is fixed at 0, so only peaks strictly above zero are returned. A peak of
            // -1 or 0 is skipped, while a peak of 0.5 is kept.
            float minValue = 0;

            int mode = 0;
            // start in a falling mode
            if (a[start + 1] - a[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (a[x + 1] - a[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        if (a[x - 1] > minValue)
                            plf.Add(x - 1);
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (a[x + 1] - a[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static double[] FindMaximaX(Signal s)
        {
            return FindMaximaX(s, s.RangeX);
        }
        public static double[] FindMaximaX(Signal s, Ranges.RangeD rangeX)
        {
            // Only short, float and double signals have typed overloads here. Any other type is
            // converted with SignalF.Convert, not with SignalD.Convert as in the other routing
            // methods.
            if (s is SignalS)
                return FindMaximaX((SignalS)s, rangeX);
            else if (s is SignalF)
                return FindMaximaX((SignalF)s, rangeX);
            else if (s is SignalD)
                return FindMaximaX((SignalD)s, rangeX);
            else
                return FindMaximaX(BrivaVik.Signals.SignalF.Convert(s), rangeX);
        }

        public static double[] FindMaximaX(Signal s, double minValue)
        {
            return FindMaximaX(s, s.RangeX, minValue);
        }
        /// <summary>
        /// Uses the same routing with a threshold; the limit is passed through unchanged.
        /// </summary>
        public static double[] FindMaximaX(Signal s, Ranges.RangeD rangeX, double minValue)
        {
            if (s is SignalS)
                return FindMaximaX((SignalS)s, rangeX, minValue);
            else if (s is SignalF)
                return FindMaximaX((SignalF)s, rangeX, minValue);
            else if (s is SignalD)
                return FindMaximaX((SignalD)s, rangeX, minValue);
            else
                return FindMaximaX(BrivaVik.Signals.SignalF.Convert(s), rangeX, minValue);
        }

        public static double[] FindMaximaX(SignalS s)
        {
            return FindMaximaX(s, s.RangeX);
        }
        /// <summary>
        /// The no-threshold short variant. Every peak the rise/fall machine finds is returned as
        /// its X value from ConvertX, in left-to-right order.
        /// </summary>
        public static double[] FindMaximaX(SignalS s, Ranges.RangeD rangeX)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // The X of the peak sample, found one iteration after the fall was seen.
                        plf.Add(s.ConvertX(x - 1)); 
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static double[] FindMaximaX(SignalS s, double minValue)
        {
            return FindMaximaX(s, s.RangeX, minValue);
        }
        /// <summary>
        /// Same scan as the no-threshold version, plus the strict raw-sample test against minValue.
        /// </summary>
        public static double[] FindMaximaX(SignalS s, Ranges.RangeD rangeX, double minValue)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // A short peak equal to minValue is dropped; only greater values pass.
                        if (s.Data[x - 1] > minValue)
                            plf.Add(s.ConvertX(x - 1));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static double[] FindMaximaX(SignalF s)
        {
            return FindMaximaX(s, s.RangeX);
        }
        /// <summary>
        /// The float twin of the no-threshold short scan. Bounds come from ConvertX, and both
        /// Data[start + 1] and Data[end] must exist.
        /// </summary>
        public static double[] FindMaximaX(SignalF s, Ranges.RangeD rangeX)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        plf.Add(s.ConvertX(x - 1));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }

        public static double[] FindMaximaX(SignalF s, double minValue)
        {
            return FindMaximaX(s, s.RangeX, minValue);
        }

        /// <summary>
        /// The float thresholded scan. Because the test is on raw samples, minValue must be given
        /// in stored units, not scaled ones.
        /// </summary>
        public static double[] FindMaximaX(SignalF s, Ranges.RangeD rangeX, double minValue)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        if (s.Data[x - 1] > minValue)
                            plf.Add(s.ConvertX(x - 1));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static double[] FindMaximaX(SignalD s)
        {
            return FindMaximaX(s, s.RangeX);
        }
        /// <summary>
        /// The double no-threshold scan, with the same start-mode rule: a falling first step begins
        /// in mode 2.
        /// </summary>
        public static double[] FindMaximaX(SignalD s, Ranges.RangeD rangeX)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        plf.Add(s.ConvertX(x - 1));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }
        public static double[] FindMaximaX(SignalD s, double minValue)
        {
            return FindMaximaX(s, s.RangeX, minValue);
        }
        /// <summary>
        /// The double thresholded scan, returning X values only. The Y scaling seen in the PointD
        /// overload plays no part here.
        /// </summary>
        public static double[] FindMaximaX(SignalD s, Ranges.RangeD rangeX, double minValue)
        {
            List<double> plf = new List<double>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        if (s.Data[x - 1] > minValue)
                            plf.Add(s.ConvertX(x - 1));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 0;
                        break;
                }
            }
            return plf.ToArray();
        }


        public static double[] FindMaximaY(SignalS s)
        {
            // Binds to the single-argument FindMaxima(Signal), which applies the float.MinValue
            // limit and routes by runtime type. The Y values keep the left-to-right order of the
            // peaks.
            PointD[] p = FindMaxima(s);
            
            // The result has the same length as the peak list, so a signal with no peaks gives an
            // empty array.
            double[] r = new double[p.Length];

            for (int x = 0; x < p.Length; x++)
                r[x] = p[x].Y;

            return r;

        }
        public static double[] FindMaximaY(SignalI s)
        {
            // Also binds to FindMaxima(Signal), so int signals follow that method's routing.
            PointD[] p = FindMaxima(s);

            double[] r = new double[p.Length];

            for (int x = 0; x < p.Length; x++)
                r[x] = p[x].Y;

            return r;

        }
        public static double[] FindMaximaY(SignalF s)
        {
            // Binds to FindMaxima(SignalF), so the values are raw samples without ScaleY or
            // OffsetY, and no threshold is applied.
            PointD[] p = FindMaxima(s);

            double[] r = new double[p.Length];

            for (int x = 0; x < p.Length; x++)
                r[x] = p[x].Y;

            return r;

        }
        public static double[] FindMaximaY(SignalD s)
        {
            // Binds to FindMaxima(Signal); the SignalD result then comes from the routed overload.
            PointD[] p = FindMaxima(s);

            double[] r = new double[p.Length];

            for (int x = 0; x < p.Length; x++)
                r[x] = p[x].Y;

            return r;

        }
        #endregion

        #region FindMinima
        /// <summary>
        /// Find all minima
        /// </summary>
        /// <param name="s">A Signal.</param>
        /// <returns>The minima coordinates (simple minima only.)</returns>
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s)
        {
            // The default limit is float.MaxValue, so a trough is kept whenever its raw sample is
            // below that value.
            return FindMinima(s, float.MaxValue);
        }
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s, Ranges.RangeD rangeX)
        {
            return FindMinima(s, rangeX, float.MaxValue);
        }
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s, double start, double end)
        {
            return FindMinima(s, start, end, float.MaxValue);
        }
        /// <summary>
        /// Find all minima
        /// </summary>
        /// <param name="s">A Signal.</param>
        /// <param name="maxValue">Return only minima smaller than this limit</param>
        /// <returns>The minima coordinates (simple minima only.)</returns>
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s, double maxValue)
        {
            // Searches the signal's own RangeX with the given upper limit.
            return FindMinima(s, s.RangeX, maxValue);
        }
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s, Ranges.RangeD rangeX, double maxValue)
        {
            return FindMinima(s, rangeX.Low, rangeX.High, maxValue);
        }
        /// <summary>
        /// Each recognised type is cast and passed to its typed overload with the same bounds and
        /// limit. Any other type is converted with SignalD.Convert first.
        /// </summary>
        public static PointD[] FindMinima(BrivaVik.Signals.Signal s, double start, double end, double maxValue)
        {
            if (s is SignalSB)
                return FindMinima((SignalSB)s, start, end, maxValue);
            else if (s is SignalB)
                return FindMinima((SignalB)s, start, end, maxValue);
            else if (s is SignalS)
                return FindMinima((SignalS)s, start, end, maxValue);
            else if (s is SignalUS)
                return FindMinima((SignalUS)s, start, end, maxValue);
            else if (s is SignalI)
                return FindMinima((SignalI)s, start, end, maxValue);
            else if (s is SignalF)
                return FindMinima((SignalF)s, start, end, maxValue);
            else if (s is SignalD)
                return FindMinima((SignalD)s, start, end, maxValue);
            else
                return FindMinima(BrivaVik.Signals.SignalD.Convert(s), start, end, maxValue);
        }

        public static PointD[] FindMinima(SignalF s)
        {
            // All the float overloads funnel into the start/end/maxValue version; these defaults
            // supply RangeX and float.MaxValue.
            return FindMinima(s, float.MaxValue);
        }
        public static PointD[] FindMinima(SignalF s, Ranges.RangeD rangeX)
        {
            return FindMinima(s, rangeX, float.MaxValue);
        }
        public static PointD[] FindMinima(SignalF s, double start, double end)
        {
            return FindMinima(s, start, end, float.MaxValue);
        }

        public static PointD[] FindMinima(SignalF s, double maxValue)
        {
            return FindMinima(s, s.RangeX, maxValue);
        }
        public static PointD[] FindMinima(SignalF s, Ranges.RangeD rangeX, double maxValue)
        {
            // Unpacks the range into start and end X values for the scanning overload.
            return FindMinima(s, rangeX.Low, rangeX.High, maxValue);
        }
        public static PointD[] FindMinima(SignalF s, double start, double end, double maxValue)
        {
            List<PointD> plf = new List<PointD>();
            int startX = s.ConvertX(start);
            // count is the end index, not a length. The loop reads Data[x + 1] up to Data[count],
            // so ConvertX(end) must be a valid index.
            int count = s.ConvertX(end);

            // Seeking waits for a non-rising step, and Tracking follows the descent until the
            // first rise.
            ScanState mode = ScanState.Seeking;

            for (int x = startX; x < count; x++)
            {
                // d is the step from x to x + 1. A zero step starts tracking and does not end it,
                // so a flat bottom is followed to its last sample.
                float d = s.Data[x + 1] - s.Data[x];
                switch (mode)
                {
                    case ScanState.Seeking: // Looking for a falling slope
                        if (d <= 0)
                            mode = ScanState.Tracking;
                        break;
                    case ScanState.Tracking: // looking for a falling-rising transition
                        // The trough is recorded at x in the same iteration as the rise. For {5,
                        // 3, 3, 4} with count 3: x = 0 gives d = -2 and starts tracking, x = 1 has
                        // d = 0 and changes nothing, and x = 2 has d = 1 and records index 2 with
                        // value 3.
                        if (d > 0)
                        {
                            // A strict test on the raw float: a trough equal to maxValue is
                            // dropped.
                            if (s.Data[x] < maxValue)
                                plf.Add(new PointD(s.RangeX.Low + x * s.ScaleX, s.Data[x] * s.ScaleY));
                            mode = ScanState.Seeking;
                        }
                        break;
                }
            }
            return plf.ToArray();
        }

        /// <summary>
        /// A coarse variant that compares each sample with the one 32 positions later. It records
        /// where that 32-step difference changes sign, and the point stored is the window's first
        /// sample x, not the extreme inside it.
        /// </summary>
        public static TurningPoint[] FindMinAndMax(BrivaVik.Signals.SignalF s)
        {
            Ranges.RangeD rangeX = s.RangeX; // Ignore the rest.
            List<TurningPoint> turns = new List<TurningPoint>();
            int startX = s.ConvertX(rangeX.Low);
            // Subtracting 32 keeps Data[x + 32] within the range end. Unless end exceeds start by
            // more than 32, the loop does not run and the result is empty. The countX >= startX
            // guard keeps the first read of Data[startX + 32] inside the range.
            int countX = s.ConvertX(rangeX.High) - 32;

            // Mode 0 waits for the 32-step difference to turn negative, which gives a Maximum.
            // Mode 2 waits for it to turn positive, which gives a Minimum. A falling start begins
            // in mode 2, so the first event cannot be a Maximum at startX.
            int mode = 0;
            // start in a negative mode
            if (countX >= startX && s.Data[startX + 32] - s.Data[startX] < 0)
                mode = 2;


            for (int x = startX; x < countX; x++)
            {
                switch (mode)
                {
                    case 0: // Looking for a rising-falling transition
                        if (s.Data[x + 32] - s.Data[x] < 0)
                        {
                            mode = 2;
                            // If Data[x] is 10 and Data[x + 32] is 8 in mode 0, a Maximum is
                            // stored at the X of x with Y = OffsetY + 10 * ScaleY. The mode flip
                            // makes the next event a Minimum, so the reports alternate.
                            turns.Add(new TurningPoint(s.ConvertX(x), s.OffsetY + s.Data[x] * s.ScaleY, TurningPointType.Maximum));
                        }
                        break;
                    case 2: // looking for a falling-rising transition
                        if (s.Data[x + 32] - s.Data[x] > 0)
                        {
                            mode = 0;
                            // A Minimum is stored at x when the difference turns positive, and the
                            // mode returns to waiting for a fall.
                            turns.Add(new TurningPoint(s.ConvertX(x), s.OffsetY + s.Data[x] * s.ScaleY, TurningPointType.Minimum));
                        }
                        break;
                }
            }
            return turns.ToArray();
        }
        /// <summary>
        /// A four-state scan over the given range: 0 rising, 1 peak passed, 2 falling, 3 trough
        /// passed. Records are made only in states 1 and 3, one iteration late at x - 1, so maxima
        /// and minima alternate.
        /// </summary>
        public static TurningPoint[] FindMinAndMax(BrivaVik.Signals.SignalF s, Ranges.RangeD rangeX)
        {
            List<TurningPoint> turns = new List<TurningPoint>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            // A falling first step starts in mode 2, so the first record is a Minimum and the
            // range start is not reported as a Maximum.
            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        // x - 1 is the last sample before the fall, that is, the peak itself.
                        turns.Add(new TurningPoint(s.ConvertX(x - 1), s.OffsetY + s.Data[x - 1] * s.ScaleY, TurningPointType.Maximum)); 
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 3;
                        break;
                    case 3: // Minimum found
                        // x - 1 is where the rise began. For {4, 2, 5, 6}, falling mode sees the
                        // rise at x = 1, and x = 2 records index 1 with value 2.
                        turns.Add(new TurningPoint(s.ConvertX(x - 1), s.OffsetY + s.Data[x - 1] * s.ScaleY, TurningPointType.Minimum));
                        mode = 0;
                        break;
                }
            }
            return turns.ToArray();
        }
        public static TurningPoint[] FindMinAndMax(SignalD s)
        {
            // Uses the signal's own RangeX as the range.
            return FindMinAndMax(s, s.RangeX);
        }

        /// <summary>
        /// The double version of the four-state scan. It takes the same steps and stores Y as
        /// OffsetY + sample * ScaleY, like the float overload.
        /// </summary>
        public static TurningPoint[] FindMinAndMax(SignalD s, Ranges.RangeD rangeX)
        {
            List<TurningPoint> turns = new List<TurningPoint>();
            int start = s.ConvertX(rangeX.Low);
            int end = s.ConvertX(rangeX.High);

            int mode = 0;
            // start in a falling mode
            if (s.Data[start + 1] - s.Data[start] < 0)
                mode = 2;

            for (int x = start; x < end; x++)
            {
                switch (mode)
                {
                    case 0: // rising mode
                        if (s.Data[x + 1] - s.Data[x] < 0)
                            mode = 1;
                        break;
                    case 1: // Maximum found
                        turns.Add(new TurningPoint(s.ConvertX(x - 1), s.OffsetY + s.Data[x - 1] * s.ScaleY, TurningPointType.Maximum));
                        mode = 2;
                        break;
                    case 2: // falling mode
                        if (s.Data[x + 1] - s.Data[x] > 0)
                            mode = 3;
                        break;
                    case 3: // Minimum found
                        turns.Add(new TurningPoint(s.ConvertX(x - 1), s.OffsetY + s.Data[x - 1] * s.ScaleY, TurningPointType.Minimum));
                        mode = 0;
                        break;
                }
            }
            return turns.ToArray();
        }
        #endregion

        /// <summary>
        /// Scan states for FindMinima's trough search; only that method uses them.
        /// </summary>
        private enum ScanState
        {
            /// <summary>
            /// Waiting for a step that does not rise; a zero step counts.
            /// </summary>
            Seeking = 0,
            /// <summary>
            /// Following a descent; the first rising step ends it and reports the sample before the
            /// rise.
            /// </summary>
            Tracking = 1,
        }
    }
}
