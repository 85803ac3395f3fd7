/*
 * Provides small signal helpers: a trough detector over a fixed time offset, successive
 * differences of a sample array, and extraction of turning-point times.
 */
using Velbebex.Common.Dsp;
using BrivaVik.Measurements;
using BrivaVik.Signals;






using System.Collections;
using System.Collections.Generic;
using Velbebex.Automotive.DSP;

namespace Velbebex.Automotive
{
  public static class SharedFunctions
  {
    public static SignalF FilterAcRippleToPeaks(SignalF s, double t0)
    {
      // t0 becomes a sample offset, and samples within that offset of either end stay zero. A
      // sample scores only when both neighbours offsetT away are higher: for 5, 2, 6 the middle
      // scores (5-2)*(6-2) = 12. An offset of zero leaves every output at zero.
      int offsetT = (int)(t0 / s.ScaleX);
      SignalF filteredSignal = (SignalF)s.CloneEmpty();
      filteredSignal.Data = new float[s.Data.Length];
      for (int i = offsetT; i < s.Data.Length - offsetT; i++)
      {
        var xx = s.Data[i - offsetT] - s.Data[i];
        if (xx > 0)
        {
          var xxx = s.Data[i + offsetT] - s.Data[i];
          if (xxx > 0)
            filteredSignal.Data[i] = xx * xxx;
        }
      }
      return filteredSignal;
    }

    public static float[] ArrayDelta(double[] data)
    {
      float[] original = CommonFilteringOpertions.ConvertDataToFloat(data);
      ArrayList b = new ArrayList();
      // Produces one fewer value than the input, so one sample or none yields an empty array.
      for (int jj = 0; jj < original.Length - 1; jj++)
      {
        float key = original[jj + 1] - original[jj];
        b.Add(key);
      }
      return (float[])b.ToArray(typeof(float));
    }

    public static double[] ExtractTimes(IEnumerable<TurningPoint> points)
    {
      List<double> timeValues = new List<double>();
      foreach (TurningPoint tp in points)
      {
        timeValues.Add(tp.X);
      }
      return timeValues.ToArray();
    }
  }
}
