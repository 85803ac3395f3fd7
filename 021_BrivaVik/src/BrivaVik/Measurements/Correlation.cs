using System;

using Point = System.Drawing.Point;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Filters;

namespace BrivaVik.Measurements
{
    ///<summary>Provides methods for calculating cross- and autocorrelation.</summary>
    public static class Correlation
    {
        ///<summary>Calculates the cross-correlation with unit lag of two <see cref="SignalF"/>es. 
        ///One period of the <paramref name="s0"/> should 
        ///match a half period of the <paramref name="s1"/>.
        ///Attenuates signals at lags other than the signal period / 2</summary>
        ///<param name="s0">The <see cref="SignalF"/> that will be multiplied at 
        ///unit lag with the second signal.</param>
        ///<param name="s1">The <see cref="SignalF"/> to cross-correlate with the first.</param>
        ///<returns>Returns the resulting cross-correlation <see cref="SignalF"/> that contains the correlation function
        ///calculated with different lags.</returns>
        public static SignalF CrossCorrelation(SignalF s0, SignalF s1)
        {
            // Half of the first signal's samples are multiplied at every lag.
            SignalF _CC = s0.CloneEmpty();
            _CC.Data = CrossCorrelation(s0.Data, s1.Data, s0.Data.Length / 2);
            _CC.Invalidate();
            return _CC;
        }

        ///<summary>Calculates the cross-correlation with unit lag of two <see cref="float"/> arrays.
        ///Attenuates signals at lags other than the array length/2</summary>
        ///<param name="a0">The array that will be multiplied at 
        ///unit lag with the second array.</param>
        ///<param name="a1">The array to cross-correlate with the first.</param>
        ///<param name="length">The number of elements multiplied at each lag.</param>
        ///<returns>Returns the resulting cross-correlation array that contains the correlation function
        ///calculated with different lags.</returns>
        public static float[] CrossCorrelation(float[] a0, float[] a1, int length)
        {            
            // One output value per lag for which a window of length still fits inside a1. Example:
            // a1 of 100 and length 50 give 50 lags, 0..49.
            float[] _CC = new float[a1.Length - length];
            for (int k = 0; k < _CC.Length; ++k)
            {
                _CC[k] = Mac(a0, a1, k, length);
            }
            return _CC;
        }

        /// <summary>
        /// Sum of a[l] * b[start + l] for l from 0 to length - 1; a must hold at least length
        /// elements.
        /// </summary>
        private static float Mac(float[] a, float[] b, int start, int length)
        {
            float _sum = 0;
            if(start > b.Length - length)
                throw new ArgumentException("Start + length out of range");
            for (int l = 0; l < length; ++l)
            {
                _sum += a[l] * b[start + l];
            }
            return _sum;
        }

        /// <summary>
        /// Element n of the full convolution of a and b; both arrays must be the same length.
        /// </summary>
        private static float Mac2(float[] a, float[] b, int n)
        {
            if (a.Length != b.Length)
                throw new ArgumentException("Arrays not same size");

            float sum = 0;            
            // Bounds keep both k and n - k inside the arrays.
            int start = Math.Max(0, n - b.Length);
            int end = Math.Min(a.Length, n);
            for (int k = start; k < end; ++k)
            {
                sum += a[k] * b[n - k];
            }
            return sum;
        }

        ///<summary>Calculates the auto-correlation with unit lag of a <see cref="SignalF"/>.
        ///One period of the <paramref name="s"/> should 
        ///match a half period of the same signal.
        ///Attenuates signals at lags other than the signal period / 2</summary>
        ///<param name="s">The <see cref="SignalF"/> to correlate with itself.</param>
        ///<returns>Returns the resulting auto-correlation <see cref="SignalF"/> that contains the correlation function
        ///calculated with different lags.</returns>
        public static SignalF AutoCorrelation(SignalF s)
        {
            SignalF sig = s.CloneEmpty();
            // The signal is correlated with itself, its first half slid along the whole signal.
            sig.Data = CrossCorrelation(s.Data, s.Data, s.Data.Length / 2);
            sig.Invalidate();
            return sig;
        }       
    }
}
