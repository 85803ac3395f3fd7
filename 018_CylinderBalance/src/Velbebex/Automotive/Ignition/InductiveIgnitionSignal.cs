using BrivaVik.Signals;

namespace Velbebex.Automotive
{
    /// <summary>
    /// Ignition events from an inductive clamp on an HT lead: each spark is a short spike of
    /// either polarity, followed by ringing.
    /// </summary>
    public static class InductiveIgnitionSignal
    {
        /// <summary>
        /// Spark times: peaks of the rectified signal above half its maximum, with 2 ms of ringing
        /// after each spark ignored. Null when the signal holds no spikes.
        /// </summary>
        public static double[] GetEvents(SignalS signal)
        {
            SignalF rectified = SignalF.Convert(signal);
            SignalExtensions.AbsI(rectified);
            if (rectified.RangeY.High <= 0)
            {
                return null;
            }
            double[] events = SignalPeakDetector.Detect(rectified, (float)(rectified.RangeY.High * 0.5), 0.002);
            return events.Length == 0 ? null : events;
        }
    }
}
