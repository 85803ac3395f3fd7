/*
 * Finds the spikes in a spectrum once, when the object is constructed, and keeps at most 30 of
 * them, ordered by falling magnitude. The constructor computes a noise floor, asks
 * FrequencySpikeDetectorEX for spikes with no count limit, sorts them, and copies the first 30
 * into a cached array. Frequencies returns that cached array. AmplitudesAtFrequencies reads the
 * spectrum value at each requested frequency instead.
 */
using System;
using System.Collections.Generic;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP
{
    public class SpectrumProcessingEx
    {
        private const int minTopNMagnitudes = 5; // Only search for the number of spikes we currently display on the diagram.
        private const int maximumFrequencies = 30;

        private readonly SignalF spectrum;
        private readonly FrequencySpikeEx[] orderedSpikes;

        public SpectrumProcessingEx(SignalF spectrum)
        {
            this.spectrum = spectrum;
            var frequencies = Run(int.MaxValue);
            // The array is sized to the smaller of the spike count and 30, so fewer spikes give a
            // shorter array, never null entries.
            orderedSpikes = new FrequencySpikeEx[frequencies.Length < maximumFrequencies ? frequencies.Length : maximumFrequencies];
            Array.Copy(frequencies, orderedSpikes, Math.Min(frequencies.Length, orderedSpikes.Length));
        }

        public FrequencySpikeEx[] AmplitudesAtFrequencies(double[] frequencies)
        {
            List<FrequencySpikeEx> results = new List<FrequencySpikeEx>(frequencies.Length);
            for (int index = 0; index < frequencies.Length; index++)
            {
                double frequency = frequencies[index];
                FrequencySpikeEx spike;
                // A frequency at or below 0, or at or above the top of the range, gives sample
                // index 0 and magnitude 0. A converted index past the end of the data also reads
                // as 0.
                if (frequency < spectrum.RangeX.High && frequency > 0)
                {
                    int sampleIndex = spectrum.ConvertX(frequency);
                    float mag = (sampleIndex >= spectrum.Length ? 0 : spectrum.Data[sampleIndex]);
                    spike = new FrequencySpikeEx(sampleIndex, (float)frequency, mag);
                }
                else
                {
                    spike = new FrequencySpikeEx(0, (float)frequency, 0);
                }
                results.Add(spike);
            }
            return results.ToArray();
        }

        public FrequencySpikeEx[] Frequencies()
        {
            // Returns the cached array itself, so a caller that changes its elements changes what
            // later calls see.
            return orderedSpikes;
        }

        private FrequencySpikeEx[] Run(int maxSpikes)
        {
            double noiseFloor = NoiseFloor.CalculateNoiseFloor(spectrum);
            List<FrequencySpikeEx> spikes = FrequencySpikeDetectorEX.FindFrequencies(spectrum, minTopNMagnitudes, (float)noiseFloor, maxSpikes);
            // Comparing spike2 with spike1 puts the largest magnitude first.
            spikes.Sort((frequencySpike1,frequencySpike2)=>
                frequencySpike2.Magnitude.CompareTo(frequencySpike1.Magnitude)    // Reverse ordering.
            );
            return spikes.ToArray();
        }
    }
}
