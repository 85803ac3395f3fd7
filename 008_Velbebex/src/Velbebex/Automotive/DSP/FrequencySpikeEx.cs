/*
 * Holds one spectral peak: its frequency, its magnitude and the bin index it came from. The
 * operators and CompareTo look only at Magnitude, so sorting a list of these orders them by peak
 * height, ascending, and frequency plays no part.
 */
using System;

namespace Velbebex.Automotive.DSP
{
    public class FrequencySpikeEx : IComparable<FrequencySpikeEx>
    {
        /// <summary>
        /// Bin position in the source spectrum; 0 when built from frequency and magnitude alone.
        /// </summary>
        private readonly int index;

        public FrequencySpikeEx(float frequency, float magnitude)
        {
            index = 0;
            this.Frequency = frequency;
            this.Magnitude = magnitude;
        }

        public FrequencySpikeEx(int index, float frequency, float magnitude)
        {
            this.index = index;
            this.Frequency = frequency;
            this.Magnitude = magnitude;
        }

        public FrequencySpikeEx(FrequencySpikeEx frequencySpikeEx)
        {
            this.index = frequencySpikeEx.index;
            this.Frequency = frequencySpikeEx.Frequency;
            this.Magnitude = frequencySpikeEx.Magnitude;
        }

        public float Frequency { get; }

        public float Magnitude { get; }

        /// <summary>
        /// Two spikes with equal magnitude at different frequencies are neither greater nor less
        /// than each other.
        /// </summary>
        public static bool operator >(FrequencySpikeEx left, FrequencySpikeEx right)
        {
            return left.Magnitude > right.Magnitude;
        }

        public static bool operator <(FrequencySpikeEx left, FrequencySpikeEx right)
        {
            return left.Magnitude < right.Magnitude;
        }

        public override string ToString()
        {
            return string.Format("Frequency [{0}]  Magnitude [{1}]", Frequency, Magnitude);
        }

        public int CompareTo(FrequencySpikeEx other)
        {
            return Magnitude.CompareTo(other.Magnitude);
        }
    }
}
