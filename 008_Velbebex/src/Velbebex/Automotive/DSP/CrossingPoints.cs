/*
 * Finds the indexes where a signal crosses the midpoint between its minimum and maximum. A band of
 * one fifth of the standard deviation on each side acts as hysteresis, so noise near the midpoint
 * does not add crossings. The public Crossings works out the midpoint and band edges, then the
 * private overload scans the samples once.
 */
using System.Collections.Generic;
using NorleFen.Performance;
using BrivaVik.Signals;

namespace Velbebex.Automotive.DSP
{
  public  class CrossingPoints
  {

    public static int[] Crossings(SignalF signal)
    {
      double lowerThreshold;
      double upperThreshold;
      double mark = ZeroCrossings(signal, out lowerThreshold, out upperThreshold);
      return Crossings(signal, mark, lowerThreshold, upperThreshold);
    }

    private static int[] Crossings(SignalF signal, double threshold, double lowerThreshold, double upperThreshold)
    {
      bool crossedBelowLowerMark = false;
      bool crossedBelowUpperMark = false;
      var crossings = new List<int>();
      for (int index = 0; index < signal.Length; index++)
      {
        // Each flag latches once a sample passes beyond a band edge. It is cleared only when the
        // matching crossing is recorded, so a rise counts only after a dip below the lower edge.
        crossedBelowLowerMark = crossedBelowLowerMark || signal.Data[index] < lowerThreshold;
        crossedBelowUpperMark = crossedBelowUpperMark || signal.Data[index] > upperThreshold;
        if (signal.Data[index] > threshold)
        {
          if (crossedBelowLowerMark)
          {
            // ~index + 1 equals -index, so a rise at sample 7 is stored as -7, while falls keep
            // their positive index.
            crossings.Add(~index + 1);
            crossedBelowLowerMark = false;
          }
        }
        else if (signal.Data[index] < threshold)
        {
          if (crossedBelowUpperMark)
          {
            crossings.Add(index);
            crossedBelowUpperMark = false;
          }
        }
      }

      return crossings.ToArray();
    }

    private static double ZeroCrossings(SignalF signal,out double lowerStart, out double upperStart)
    {
      float min;
      float max;
      SimpleIoC.Current.Resolve<ILevels>().MinMax(signal.Data, out min, out max);
      float standardDeviation = SimpleIoC.Current.Resolve<IMaths>().StandardDeviation(signal.Data);
      // For example, min -2, max 4 and standard deviation 1 give midpoint 1 and band edges 0.8 and
      // 1.2.
      float offset = (max + min) / 2.0f;
      lowerStart = offset - (standardDeviation / 5.0f);
      upperStart = offset + (standardDeviation / 5.0f);
      return offset;
    }
  }
}
