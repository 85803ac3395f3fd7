/*
 * Decides whether a strobe signal holds a square wave by comparing the high level from the
 * square-wave range measurement with the sample mean; any failure is logged and reported as false.
 */
using System;
using System.Linq;
using Velbebex.Common;
using BrivaVik.Signals;

internal class SquareWaveDetector
{
    public bool IsSquareWavePresent(SignalF strobe)
    {
        try
        {
            SignalF rangeStrobe = SignalF.Convert(strobe);
            if (rangeStrobe == null)
            {
                return false;
            }
            if (rangeStrobe.RangeY.Length < 1)
            {
                return false;
            }
            // The mean is taken before the first sample is raised to 1.1 times the range high, so
            // that sample does not shift it.
            float mean = rangeStrobe.Data.Average();

            rangeStrobe.Data[0] = (float)(rangeStrobe.RangeY.High * 1.1);
            rangeStrobe.Invalidate();

            try
            {
                return BrivaVik.Measurements.SquareWave.GetRange(
                    SignalF.Convert(rangeStrobe)).High > mean;
            }
            catch (ArgumentException ex)
            {
                Tracer.WriteException(System.Diagnostics.TraceLevel.Warning, "Error getting voltage range", ex);
            }
        }
        catch(Exception e)
        {
            Tracer.WriteException("Error", e);
        }
        return false;
    }
}
