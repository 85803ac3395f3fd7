using System;
using BrivaVik.Signals;

namespace CylinderCompression.Tests
{
    /// <summary>
    /// Battery voltage as channel A records it (±20 V into 16 bits, 10 kS/s): the battery at rest,
    /// then the starter cranking the engine, each compression stroke pulling the voltage down by an
    /// amount that grows with that cylinder's compression, then the battery recovering.
    /// </summary>
    internal static class Cranking
    {
        public const double SampleRate = 10000;

        public const double VoltsPerCount = 20.0 / 32767;

        /// <param name="dips">Dip of each cylinder in firing order (volts).</param>
        /// <param name="rpm">Cranking speed.</param>
        /// <param name="restVolts">The battery at rest.</param>
        public static SignalS Voltage(double restSeconds, double crankSeconds, double afterSeconds, double[] dips, double rpm, double restVolts = 12.6)
        {
            double eventSeconds = 120.0 / rpm / dips.Length;
            int count = (int)((restSeconds + crankSeconds + afterSeconds) * SampleRate);
            var data = new short[count];
            for (int i = 0; i < count; i++)
            {
                double t = i / SampleRate;
                double volts = restVolts;
                if (t >= restSeconds && t < restSeconds + crankSeconds)
                {
                    double sinceCrank = t - restSeconds;
                    int stroke = (int)(sinceCrank / eventSeconds);
                    double phase = sinceCrank / eventSeconds - stroke;
                    volts = 10.2 - dips[stroke % dips.Length] * Math.Pow(Math.Sin(Math.PI * phase), 2);
                }
                else if (t >= restSeconds + crankSeconds)
                {
                    volts = 12.4;
                }
                data[i] = (short)Math.Round(volts / VoltsPerCount);
            }
            return new SignalS(count, 1 / SampleRate, VoltsPerCount, data);
        }
    }
}
