using System;
using System.Runtime.CompilerServices;
using MelnoZa.Common;
using Velbebex.Common;
using BrivaVik.Signals;

namespace NoiseVibrationHarshness.Gui.FrequencyTrackerBasic
{
    public static class AudioTools
    {
        /// <summary>
        /// Maps 16-bit samples to floats by dividing by 32768, giving a range of -1 to just under
        /// 1. For example, -32768 becomes -1 and 16384 becomes 0.5. A null signal or null data
        /// gives an empty array.
        /// </summary>
        public static float[] ToFloatingPointSamplesArray(this SignalS signalS)
        {
            if (signalS is null || signalS.Data is null)
            {
                return Array.Empty<float>();
            }

            var sourceSamples16Bit = signalS.Data;
            int totalSamples = sourceSamples16Bit.Length;
            var outputSamples = new float[totalSamples];
            // Dividing by 32768 rather than 32767 keeps short.MinValue at exactly -1.
            float maxSampleAbsoluteValue = Math.Abs((float)short.MinValue);

            for (int i = 0; i < totalSamples; i++)
            {
                float scaledSample = sourceSamples16Bit[i] / maxSampleAbsoluteValue;
                outputSamples[i] = scaledSample;
            }

            return outputSamples;
        }

        /// <summary>
        /// Clamps each sample to -1..1 and scales by 32767, so the result never overflows a short.
        /// For example, 1.5 becomes 32767 and -1 becomes -32767, so the value -32768 is never
        /// produced.
        /// </summary>
        public static short[] ConvertFloatingPointSamplesTo16BitSamples(float[] inputSamples)
        {
            var outputSamples = new short[inputSamples.Length];

            for (int i = 0; i < inputSamples.Length; i++)
            {
                float sample = inputSamples[i];

                if (sample > 1f)
                {
                    sample = 1f;
                }

                if (sample < -1f)
                {
                    sample = -1f;
                }

                outputSamples[i] = (short)Math.Round(sample * short.MaxValue);
            }

            return outputSamples;
        }

        /// <summary>
        /// Scales samples so the largest absolute value becomes 1. For example, {0.25, -0.5}
        /// becomes {0.5, -1}. Always returns a new array.
        /// </summary>
        public static float[] NormalizeFloatingPointAudio(float[] input)
        {
            float maxAbsoluteSample = 0f;
            int totalSamples = input.Length;

            for (int i = 0; i < totalSamples; i++)
            {
                float absoluteSample = Math.Abs(input[i]);

                if (absoluteSample > maxAbsoluteSample)
                {
                    maxAbsoluteSample = absoluteSample;
                }
            }

            var normalizedSamples = new float[totalSamples];

            // All-silent or empty input is copied as it is, to avoid dividing by zero.
            if (maxAbsoluteSample == 0f)
            {
                for (int i = 0; i < totalSamples; i++)
                {
                    normalizedSamples[i] = input[i];
                }
            }
            else
            {
                float normalizationScale = 1f / maxAbsoluteSample;

                for (int i = 0; i < totalSamples; i++)
                {
                    float normalizedSample = input[i] * normalizationScale;
                    normalizedSamples[i] = normalizedSample;
                }
            }

            return normalizedSamples;
        }

        public static float[] CloneSampleArray(float[] sourceSamples)
        {
            var outputSamples = new float[sourceSamples.Length];
            Array.Copy(sourceSamples, outputSamples, sourceSamples.Length);
            return outputSamples;
        }

        /// <summary>
        /// Performs resampling of single-channel floating-point audio data by
        /// using basic linear interpolation.
        /// </summary>
        /// <param name="sourceSamples">The source samples.</param>
        /// <param name="sourceSampleRateInHz">The source sample rate in Hz.</param>
        /// <param name="requiredSampleRateInHz">The required sample rate in Hz.</param>
        /// <returns>An array of resampled floating-point values.</returns>
        /// <exception cref="ArgumentNullException"><paramref name="sourceSamples"/> is <c>null</c>.</exception>
        /// <exception cref="ArgumentOutOfRangeException">
        /// <paramref name="sourceSampleRateInHz"/> is less than or equal to zero.
        /// <para>- or -</para>
        /// <paramref name="requiredSampleRateInHz"/> is less than or equal to zero.
        /// </exception>
        public static float[] PerformBasicAudioResampling(float[] sourceSamples, double sourceSampleRateInHz, double requiredSampleRateInHz)
        {
            if (sourceSamples is null)
            {
                throw new ArgumentNullException(nameof(sourceSamples));
            }

            if (sourceSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceSampleRateInHz));
            }

            if (requiredSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(requiredSampleRateInHz));
            }

            float[] outputSignalF;

            if (sourceSampleRateInHz == requiredSampleRateInHz)
            {
                // Don't perform any resampling if the source rate is exactly
                // the same as the required sample rate.
                outputSignalF = CloneSampleArray(sourceSamples);
            }
            else if (requiredSampleRateInHz > sourceSampleRateInHz)
            {
                // Only strictly higher rates come here, because equal rates were handled above.
                outputSignalF = PerformLinearResamplingToIncreaseSampleRate(
                    sourceSamples,
                    sourceSampleRateInHz,
                    requiredSampleRateInHz);
            }
            else
            {
                outputSignalF = PerformAveragingResamplingToDecreaseSampleRate(
                    sourceSamples,
                    sourceSampleRateInHz,
                    requiredSampleRateInHz);
            }

            return outputSignalF;
        }

        /// <summary>
        /// Upsamples by linear interpolation between neighbouring source samples.
        /// </summary>
        public static float[] PerformLinearResamplingToIncreaseSampleRate(
            float[] sourceSamples,
            double sourceSampleRateInHz,
            double requiredSampleRateInHz)
        {
            if (sourceSamples is null)
            {
                throw new ArgumentNullException(nameof(sourceSamples));
            }

            if (sourceSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceSampleRateInHz));
            }

            if (requiredSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(requiredSampleRateInHz));
            }

            if (sourceSampleRateInHz >= requiredSampleRateInHz)
            {
                // Equal rates are rejected too; callers must use PerformBasicAudioResampling for
                // those.
                throw new ArgumentOutOfRangeException(nameof(requiredSampleRateInHz));
            }

            double incrementalSourceInterval = requiredSampleRateInHz / sourceSampleRateInHz;
            double originalSourceInterval = sourceSampleRateInHz / requiredSampleRateInHz;

            // The output spans exactly the first to the last source sample. For example, 3 samples
            // upsampled from 1 Hz to 2 Hz give floor(2 * 2) + 1 = 5 outputs, at source positions 0,
            // 0.5, 1, 1.5 and 2.
            int outputLength = Math.Max(0, (int)Math.Floor(((double)sourceSamples.Length - 1) * incrementalSourceInterval) + 1);
            var outputSamples = new float[outputLength];

            for (int i = 0; i < outputLength; i++)
            {
                double correspondingSourceInterval = i * originalSourceInterval;

                double sourceLowerIndexAsDouble = Math.Truncate(correspondingSourceInterval);
                // This is the fractional distance past the lower sample, and it becomes the weight
                // of the upper sample. At position 1.5 each neighbour gets 0.5.
                double sourceCeilingInterval = correspondingSourceInterval - sourceLowerIndexAsDouble;
                double sourceCeilingIntervalDistance = 1.0 - sourceCeilingInterval;

                int sourceLowerIndex = (int)sourceLowerIndexAsDouble;
                double previousSourceSample = GetSafeSourceIndex(sourceSamples, sourceLowerIndex);
                // At the last output the upper index passes the end and reads as 0. Its weight is
                // 0 there, so the result is unchanged.
                double nextSourceOutputSample = GetSafeSourceIndex(sourceSamples, sourceLowerIndex + 1);

                double previousSourceOutputSample = previousSourceSample * sourceCeilingIntervalDistance;
                nextSourceOutputSample *= sourceCeilingInterval;

                double outputSample = previousSourceOutputSample + nextSourceOutputSample;
                outputSamples[i] = (float)outputSample;
            }

            return outputSamples;
        }

        /// <summary>
        /// Downsamples by taking a weighted average of the source samples covered by each output
        /// sample's span.
        /// </summary>
        public static float[] PerformAveragingResamplingToDecreaseSampleRate(
            float[] sourceSamples,
            double sourceSampleRateInHz,
            double requiredSampleRateInHz)
        {
            if (sourceSamples is null)
            {
                throw new ArgumentNullException(nameof(sourceSamples));
            }

            if (sourceSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(sourceSampleRateInHz));
            }

            if (requiredSampleRateInHz <= 0.0)
            {
                throw new ArgumentOutOfRangeException(nameof(requiredSampleRateInHz));
            }

            if (requiredSampleRateInHz > sourceSampleRateInHz)
            {
                throw new ArgumentOutOfRangeException(nameof(requiredSampleRateInHz));
            }

            double incrementalSourceInterval = requiredSampleRateInHz / sourceSampleRateInHz;
            double originalSourceInterval = sourceSampleRateInHz / requiredSampleRateInHz;

            // For example, 10 samples reduced from 3 Hz to 2 Hz give ceil(10 * 2 / 3) = 7 outputs,
            // each covering 1.5 source samples.
            int outputLength = (int)Math.Ceiling(sourceSamples.Length * incrementalSourceInterval);
            var outputSamples = new float[outputLength];

            for (int i = 0; i < outputLength; i++)
            {
                double packingDensity = 0.0;
                double outputSampleValue = 0.0;

                // Output i covers the source span from i*ratio to (i+1)*ratio. With a ratio of
                // 1.5, output 1 covers 1.5 to 3.
                double currentSourceInterval = i * originalSourceInterval;
                double nextSourceInterval = (i + 1) * originalSourceInterval;

                double currentLowerSampleBoundaryAsDouble = Math.Floor(currentSourceInterval);
                int currentLowerSampleBoundary = (int)currentLowerSampleBoundaryAsDouble;
                double currentLowerSampleValue = GetSafeSourceIndex(sourceSamples, currentLowerSampleBoundary);

                // Until we reach the next major boundary of 1, we average the
                // current lower sample value with the next upper value, eg:
                // e.g. (if applicable) sample value at 1 averaged with values 
                // at 0.3, 0.5, 0.7, 0.9 etc...
                {
                    // Calculate the contribution of the current lower sample
                    // boundary value, i.e. weighting the sample at 0.3 as zero
                    // and the sample at 0.9 as 1.
                    // We need this as we then push the lower sample boundary
                    // of interest as far up as possible until we reach the
                    // next upper boundary.
                    //
                    // For example if the lowerSampleBoundary == 0.3 from above,
                    // we need to include the contributing fractional value
                    // of the 0.3rd sample to get a complete 0.7th sample, i.e.
                    // two sample boundaries of 0.3 and 0.9 will always produce 
                    // one sample with a value of 0.6 for 0 -> 1 -> 2.
                    // One would have 0.7 of the overall sample width while
                    // the other would have the remaining 0.3.
                    double currentLowerSampleContribution = 1.0 - (currentSourceInterval - currentLowerSampleBoundaryAsDouble);
                    currentLowerSampleValue *= currentLowerSampleContribution;

                    // Update the packing density and sample value sum.
                    outputSampleValue += currentLowerSampleValue;
                    packingDensity += currentLowerSampleContribution;
                }

                // Finally, we pick up the closest upper value, if applicable,
                // eg: 0.4 -> 1 will pick up 0.6th sample at 1 while 0.3333 -> 1 will pick up 0.666th sample.
                // The method is similar to getting the contribution for
                // the current lower sample boundary value, just reversed.
                // We pick up a value starting from the very next upper 
                // boundary and then skip to the upper limit of the output
                // sample if applicable.
                double nextUpperSampleBoundaryAsDouble = Math.Floor(nextSourceInterval);
                // If the span ends on a whole number, the upper contribution is 0. So with spans
                // 1.5 to 3, sample 3 is not counted and only sample 2 adds a weight of 1.
                int nextUpperSampleBoundary = (int)nextUpperSampleBoundaryAsDouble;
                double nextUpperSampleValue = GetSafeSourceIndex(sourceSamples, nextUpperSampleBoundary);

                // A boundary past the last source sample adds no weight, so the last output is
                // not blended with zero.
                double nextUpperSampleContribution = nextUpperSampleBoundary < sourceSamples.Length ? nextSourceInterval - nextUpperSampleBoundaryAsDouble : 0.0;
                nextUpperSampleValue *= nextUpperSampleContribution;

                outputSampleValue += nextUpperSampleValue;
                packingDensity += nextUpperSampleContribution;

                // Reinforce the remaining weighting of all the sample values
                // between the lower and upper boundaries by summing up those
                // values based on the integral values of the current and next
                // sample boundaries.
                for (int k = currentLowerSampleBoundary + 1; k < nextUpperSampleBoundary && k < sourceSamples.Length; k++) 
                {
                    double sample = GetSafeSourceIndex(sourceSamples, k);


                    outputSampleValue += sample;
                    packingDensity++;
                }


                // This guards against division by zero. For positive rates the weights add up to
                // the span width, so density is normally greater than 0.
                if (packingDensity <= 0.0)
                {
                    outputSamples[i] = 0f;
                    continue;
                }
                else
                {
                    // Dividing by the total weight of the in-range samples gives their weighted
                    // average.
                    double finalOutputSample = outputSampleValue / packingDensity;
                    outputSamples[i] = (float)finalOutputSample;
                }
            }

            return outputSamples;
        }

        [MethodImpl(MethodImplOptions.AggressiveInlining)]
        private static double GetSafeSourceIndex(float[] sourceSamples, int index, double lastKnownSample = default)
        {
            if (index >= 0 && index < sourceSamples.Length)
            {
                return sourceSamples[index];
            }
            else
            {
                return lastKnownSample;
            }
        }
    }
}
