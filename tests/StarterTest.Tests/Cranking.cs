using System;
using BrivaVik.Signals;

namespace StarterTest.Tests
{
    /// <summary>
    /// The 0.1 s window the capture cuts around the start of cranking, at 50 kS/s: battery volts and
    /// clamp amps, each a level that moves from its value at the start to its value at the end of
    /// the window with the time constant given.
    /// </summary>
    internal static class Cranking
    {
        public const int Samples = 5000;

        public const double Interval = 1.0 / 50000;

        public static SignalF Trace(Func<double, double> valueAt)
        {
            var data = new float[Samples];
            for (int i = 0; i < Samples; i++)
                data[i] = (float)valueAt(i * Interval);
            return new SignalF(data);
        }

        /// <summary>
        /// A healthy starter: the solenoid closes at once, the inrush (400 A, the battery sagging to
        /// 8 V) falls off to the motor's running draw (120 A at 10.5 V) as it spins up.
        /// </summary>
        public static (SignalF voltage, SignalF current) GoodCrank()
        {
            return (Trace(t => 10.5 - 2.5 * Math.Exp(-t / 0.03)),
                    Trace(t => 120 + 280 * Math.Exp(-t / 0.03)));
        }

        /// <summary>
        /// A sticking solenoid: the battery stays at rest (12.6 V, no current) for the first 40 ms,
        /// then the contacts close and the motor draws its inrush late.
        /// </summary>
        public static (SignalF voltage, SignalF current) SolenoidFault()
        {
            return (Trace(t => t < 0.04 ? 12.6 : 10.5 - 2.5 * Math.Exp(-(t - 0.04) / 0.03)),
                    Trace(t => t < 0.04 ? 0.0 : 120 + 280 * Math.Exp(-(t - 0.04) / 0.03)));
        }
    }
}
