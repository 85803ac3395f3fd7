/*
 * Classifies a capture from its voltage and current by comparing electrical power early and late
 * in the recording. Run fills the sample arrays through StarterTestArgs.Prepare, averages each
 * channel into 40 bins with Downsample, and multiplies the bins pairwise into power. It then
 * applies fixed thresholds to choose one StarterTestResult.
 */
using System;
using BrivaVik.Measurements;
using BrivaVik.Ranges;
using BrivaVik.Signals;

namespace StarterTest.Analyser
{
    public class StarterTestAnalyser : IStarterTestAnalyser
    {
        public StarterTestAnalyser()
        {
        }

        #region Statics

        /// <summary>
        /// Splits the input into samplesOut blocks of Length / samplesOut samples (integer
        /// division) and averages each block. Leftover samples at the end are dropped: for example,
        /// 1003 samples into 40 gives blocks of 25 covering the first 1000. An input shorter than
        /// samplesOut gives a block size of 0 and throws.
        /// </summary>
        public static float[] Downsample(float[] voltage, int samplesOut)
        {
            float[] newSamples = new float[samplesOut];
            float aggregationOut = voltage.Length / samplesOut;

            if (aggregationOut < 1.0f)
            {
                throw new InvalidOperationException("Cannot downsample. Already less samples.");
            }

            for (int i = 0; i < samplesOut; ++i)
            {
                for (int sampleOutIndex = 0; sampleOutIndex < aggregationOut; sampleOutIndex++)
                {
                    newSamples[i] += voltage[i * (int)aggregationOut + sampleOutIndex] / aggregationOut;
                }
            }

            return newSamples;
        }
        #endregion

        public StarterTestResult Run(StarterTestArgs args)
        {
            args.Prepare();
            float[] voltage = Downsample(args.Voltage, 40);
            float[] current = Downsample(args.Current, 40);

            float[] power = new float[voltage.Length];

            // max ignores infinite products and stays 0 when no bin is positive. It is only used
            // for the Connection test.
            float max = 0;
            for (int i = 0; i < power.Length; i++)
            {
                power[i] = voltage[i] * current[i];
                if (power[i] > max && !float.IsInfinity(power[i]))
                {
                    max = power[i];
                }
            }

            // initial averages power bins 5 to 9 and conclusion averages bins 28 to 32. With 40
            // bins, these cover about 12.5 to 25% and 70 to 82.5% of the recording.
            float initial = 0;
            for (int i = 5; i < 10; i++)
            {
                initial += power[i] / (10 - 5);
            }

            float conclusion = 0;
            for (int i = 28; i < 33; i++)
            {
                conclusion += power[i] / (33 - 28);
            }

            if (conclusion < 8)
            {
                if (initial > 40)
                {
                    return StarterTestResult.Aborted;
                }

                if (max < 8)
                {
                    return StarterTestResult.Connection;
                }

                return StarterTestResult.Unknown;
            }

            if (initial < 50)
            {
                return StarterTestResult.Solenoid;
            }

            // Example: initial 100 with conclusion 95 gives Motor because 95 > 90, while
            // conclusion 60 gives OK.
            if (conclusion > initial * 0.9)
            {
                return StarterTestResult.Motor;
            }

            return StarterTestResult.OK;
        }
    }
}
