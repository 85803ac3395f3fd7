/*
 * Extension helpers for SignalF and SignalS. They take absolute values in place, copy sample
 * ranges into new signals that keep their x position, and fill the gaps between positive samples
 * using a caller-supplied function of the two end values and a fraction.
 */
using Velbebex.Automotive.DSP;
using System;

using BrivaVik.Signals;

namespace Velbebex.Automotive
{
  public static class SignalExtensions
  {
    public static void AbsI(SignalF signal)
    {
      signal.Data = StatsClass.AbsData(signal.Data);
      signal.Invalidate();
    }

    public static SignalF SubSignal(this SignalF signal, int start, int end)
    {
      // The range is half-open, from start to end minus one. OffsetX is set to the x value of
      // start, so the copy keeps its position on the x axis.
      int length = end - start;
      SignalF newSignal = (SignalF)signal.CloneEmpty(length);
      Array.Copy(signal.Data, start, newSignal.Data, 0, length);
      newSignal.ScaleX = signal.ScaleX;
      newSignal.OffsetX = signal.ConvertX(start);
      newSignal.Invalidate();
      return newSignal;
    }

    public static SignalS SubSignal(this SignalS signal, int start, int end)
    {
      int length = end - start;
      SignalS newSignal = (SignalS)signal.CloneEmpty(length);
      Array.Copy(signal.Data, start, newSignal.Data, 0, length);
      newSignal.ScaleX = signal.ScaleX;
      newSignal.OffsetX = signal.ConvertX(start);
      newSignal.Invalidate();
      return newSignal;
    }

    public static SignalF CopySignal(SignalF signal)
    {
      return SubSignal(signal, 0, signal.Length);
    }

    public delegate float ResampleDelegate(float low, float high, float inv);
    public static SignalF FillSections(this SignalF signal, SignalExtensions.ResampleDelegate resampleMethod)
    {
      var xCopy = CopySignal(signal);
      var data = xCopy.Data;
      for (int i = 0; i < data.Length; i++)
      {
        float cyclePos = xCopy.Data[i];

        // From each positive sample, the next positive sample, or the last index if there is none,
        // ends the section. Samples i to jEnd - 1 get resampleMethod(start, end, k / length). With
        // {2, 0, 0, 5}, length is 3 and the fractions are 0, 1/3 and 2/3.
        if (cyclePos > 0)
        {
          int jEnd = -1;
          for (int j = i + 1; j < data.Length; j++)
          {
            if (data[j] > 0)
            {
              jEnd = j;
              break;
            }
          }

          if (jEnd == -1)
          {
            jEnd = data.Length - 1;
          }

          int length = jEnd - i;

          if (length > 0)
          {
            float weight = 1.0f / length;
            float vs = cyclePos;
            float ve = data[jEnd];

            for (int k = 0; k < length; k++)
            {
              float a = weight * k;
              data[i + k] = resampleMethod(vs, ve, a);
            }
          }
          else
          {
            i++;
          }

          // This jumps to jEnd - 1, so the loop's increment lands on jEnd, which starts the next
          // section. When length is 0, the extra i++ cancels the -1 and the loop simply moves on.
          i += length - 1;
        }
      }
      return xCopy;
    }
  }
}
