/*
 * Maps a spectrum onto an order axis. Each bin's frequency, index * ScaleX, is divided by the
 * rotation rate n/60, and the bin value is written into the nearest of 3000 slots spanning 0 to
 * largestOrder+1. A later bin landing on the same slot overwrites an earlier one.
 */
using BrivaVik.Ranges;
using BrivaVik.Signals;
using BrivaVik.Units;

namespace Velbebex.Automotive.DSP.Spectrum
{
    public class SpectrumRPMAccumulator
    {
        private const int numOrderLines = 3000;

        public static SignalF Process(SignalF signal, float n, int largestOrder, SIUnitBase unitBase)
        {
            float fundamental = n;

            SignalF rpmBandedSignal;
            rpmBandedSignal = new SignalF(numOrderLines, new RangeD(0, largestOrder + 1));

            int value = 0;
            for (int index = 0; index < signal.Length - 1; index++)
            {
                // Example: with n = 3000 the rotation is 50 per second, so a bin at 100 gives
                // order 2; an n of 0 makes v NaN or infinite, and the bin is skipped.
                double v = index * signal.ScaleX / ((fundamental) / 60);

                if ((double.IsNaN(v)) || (double.IsInfinity(v)))
                    continue;

                // The loop stops at the first bin past the top of the order range, because later
                // bins only have higher orders.
                if (v >= rpmBandedSignal.RangeX.High)
                    break;

                value = (int)(v / rpmBandedSignal.ScaleX + 0.5);

                if (value < 0)
                    break;

                rpmBandedSignal.Data[value] = signal.Data[index];
            }

            if (value > 0 && value != numOrderLines)
            {
                rpmBandedSignal = new SignalF(rpmBandedSignal, 0, value);
            }

            rpmBandedSignal.Invalidate();
            return rpmBandedSignal;
        }
    }
}
