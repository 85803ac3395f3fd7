/*
 * Splits samples from start to end into windows of step samples. It returns a flat array holding
 * the maximum, then the minimum, of each window.
 */
using NorleFen.Performance;
namespace Velbebex.Automotive.DSP
{
  public static class MinMaxAlgorithm
  {
    public static short[] MinMaxData(short[] data, int start, int end, int step)
    {
      // Integer division drops a partial last window: start 0, end 10 and step 4 give 2 windows
      // and 4 values.
      int outLen = (end - start) / step;
      var minMaxPairs = new short[outLen * 2];

      short min = 0;
      short max = 0;
      for (int n = 0; n < outLen; n++)
      {
        // Each window starts at start + n * step.
        SimpleIoC.Current.Resolve<ILevels>().MinMax(start + (n) * step, step, data, ref min, ref max);
        minMaxPairs[2 * n] = max;
        minMaxPairs[2 * n + 1] = min;
      }

      return minMaxPairs;
    }
  }
}
