/*
 * Extracts crank-wheel timing from a sampled crank sensor signal. GetInfo finds level crossings
 * with DetectCrossings, then GetDiffsPeaks marks the crossings that end an unusually long gap,
 * which is the missing-tooth marker. Two consecutive markers span one revolution, and from them
 * come the speed, the tooth counts and a tooth number for each crossing. If no marker is found,
 * the input is inverted and searched once more.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using BrivaVik;
using BrivaVik.Signals;
using BrivaVik.Filters;
using TorleLia.BrivaVik.Core.Signals;

namespace Velbebex.Automotive.CrankSensor
{
    #region Class CrankSignal

    public static class CrankSignal
    {
        /// <summary>
        /// Gets information on the crak signal.
        /// </summary>
        /// <param name="crankSignal"></param>
        /// <returns></returns>
        public static CrankSignalInfo GetInfo(SignalS crankSignal)
        {
            SignalS s = crankSignal;

            CrankSignalInfo info = new CrankSignalInfo();

            int[] zeroCs;
            int[] diffs;
            

            try
            {
                // Crossings are sought at raw level -OffsetY/ScaleY with a band of one eighth of
                // the Y range, and any crossing within 0.0001 X units of the previous one is
                // dropped; the direction flips with the sign of ScaleY so the same physical edge
                // is chosen.
                zeroCs = DetectCrossings(crankSignal.Data, (short)(-crankSignal.OffsetY / crankSignal.ScaleY),
                (short)Math.Abs(crankSignal.RangeY.Length / 8 / crankSignal.ScaleY), (int)(0.0001 / crankSignal.ScaleX)
                , crankSignal.ScaleY > 0 ? CrankSignal.CrossingTypes.Negative : CrankSignal.CrossingTypes.Positive);
                diffs = GetDiffsPeaks(zeroCs);

                // The retry runs on the inverted signal with a fixed 0.02 band; Invert is applied
                // to the caller's signal object itself.
                if (diffs == null)
                {
                    s = crankSignal.CloneWithGarbageCollection();
                    crankSignal.Invert();
                    zeroCs = DetectCrossings(crankSignal.Data, (short)(-crankSignal.OffsetY / crankSignal.ScaleY),
                        (short)Math.Abs(0.02 / crankSignal.ScaleY), (int)(0.0001 / crankSignal.ScaleX),
                        crankSignal.ScaleY > 0 ? CrankSignal.CrossingTypes.Negative : CrankSignal.CrossingTypes.Positive);
                    diffs = GetDiffsPeaks(zeroCs);
                }
            }
            catch (Exception)
            {
                // Any failure during detection is reported only by this message, and the original
                // cause is dropped.
                throw new Exception("ErrorDetectingZeros");
            }

            if (diffs == null || diffs.Length == 0) throw new Exception("CantFindTooth");
            if (diffs.Length < 2) throw new Exception("CantDetectToothCount");

            // The sample count between the first two markers times ScaleX is one revolution, so
            // 0.02 s gives 60 / 0.02 = 3000 rpm.
            double rpm = 60 / ((zeroCs[diffs[1]] - zeroCs[diffs[0]]) * s.ScaleX);

            if (rpm > 20000) throw new Exception("RPMOutOfRange");

            info.Rpm = rpm;
            info.CrossingTime = new double[zeroCs.Length];
            for (int i = 0; i < zeroCs.Length; i++)
            {
                info.CrossingTime[i] = s.OffsetX + zeroCs[i] * s.ScaleX;
            }

            // The long gap divided by the next normal gap, rounded, is the number of pitches it
            // spans, and one less is the missing count; for example 300 / 100 gives 3 − 1 = 2.
            info.MissingToothCount = (int)Math.Round((float)(zeroCs[diffs[0]] - zeroCs[diffs[0] - 1]) / (float)(zeroCs[diffs[0] + 1] - zeroCs[diffs[0]])) - 1;
            // The crossings between markers are the real teeth, and adding the missing ones gives
            // all positions; for example markers at 5 and 63 with 2 missing give 60.
            info.ToothCount = diffs[1] - diffs[0] + info.MissingToothCount;
            // The start is chosen so the crossing at the first marker gets index 0: with 58 real
            // teeth and the marker at 5 the start is 53, and (53 + 5) % 58 = 0.
            int toothIndex = info.ToothCount - info.MissingToothCount - diffs[0];

            info.ToothIndex = new int[zeroCs.Length];

            for (int i = 0; i < info.ToothIndex.Length; i++)
            {
                info.ToothIndex[i] = toothIndex;
                toothIndex = (toothIndex + 1) % (info.ToothCount - info.MissingToothCount);
            }

            return info;
        }

        /// <summary>
        /// Retuns the array of indices of array elements, where the data crosses the given value in specific direction.
        /// </summary>
        /// <param name="a">Array</param>
        /// <param name="value">Value to cross</param>
        /// <param name="threshold"></param>
        /// <param name="type">Specifies direction of crossing of the requested crossing</param>
        /// <returns></returns>
        public static int[] DetectCrossings(short[] a, short value, short threshold, int minDiff, CrankSignal.CrossingTypes type)
        {
            List<int> crossings = new List<int>();
            int state = 0;

            // State 0 is inside the band, 1 is below it and 2 is above it; a crossing counts only
            // after the signal has left the band, so noise near the level adds none.
            if (a[0] < value - threshold) state = 1;
            if (a[0] > value + threshold) state = 2;

            for (int p = 0; p < a.Length; p++)
            {
                switch (state)
                {
                    case 0:
                        if (value - a[p] > threshold) state = 1;
                        else if (a[p] - value > threshold) state = 2;
                        break;

                    case 1:
                        if (a[p] > value)
                        {
                            if (type == CrankSignal.CrossingTypes.Positive || type == CrankSignal.CrossingTypes.Both)
                            {
                                // A crossing is recorded only if it comes more than minDiff
                                // samples after the last one; the state resets either way, so the
                                // signal must leave the band again.
                                if (crossings.Count == 0 || crossings[crossings.Count - 1] + minDiff < p) crossings.Add(p);
                            }
                            state = 0;
                        }
                        break;

                    case 2:
                        if (a[p] < value)
                        {
                            if (type == CrankSignal.CrossingTypes.Negative || type == CrankSignal.CrossingTypes.Both)
                            {
                                if (crossings.Count == 0 || crossings[crossings.Count - 1] + minDiff < p) crossings.Add(p);
                            }
                            state = 0;
                        }
                        break;
                }
            }
            return crossings.ToArray();
        }

        /// <summary>
        /// Given an array of indices, returns the positions in the input array that follow
        /// a gap greater than 1.8 times both neighbouring gaps, or null if there are none.
        /// Used to detect missing tooth crank signal.
        /// </summary>
        /// <param name="a">Input array</param>
        /// <returns></returns>
        private static int[] GetDiffsPeaks(int[] a)
        {
            List<int> peaks = new List<int>();
            int[] diffs = ArrayTools.Diff(a);
            Array.Sort((int[])diffs.Clone());

            // Gap i+1 runs from crossing i+1 to crossing i+2, so i+2 is the crossing that ends it;
            // with fewer than three gaps nothing matches and null is returned.
            for (int i = 0; i < diffs.Length - 2; i++)
            {
                if (diffs[i + 1] > 1.8 * diffs[i] && diffs[i + 1] > 1.8 * diffs[i + 2])
                {
                    peaks.Add(i + 2);
                }
            }

            if (peaks.Count == 0) return null;
            return peaks.ToArray();
        }

        #region Type Crossings
        public enum CrossingTypes
        {
            Positive = 0,
            Negative,
            Both
        }
        #endregion
    }
    #endregion
}
