/*
 * Reduces short-sample streams on four independent channels by a fixed ratio. Leftover samples are
 * carried between calls, so every block handed to MinMaxData spans a whole number of groups.
 */
using System;




using Velbebex.Automotive.DSP;




namespace Velbebex.Automotive
{
  public class Aggregator
  {
    /// <summary>
    /// Holds one leftover buffer per channel, so index must be 0 to 3.
    /// </summary>
    readonly short[][] aggBuffer = new short[4][];
    readonly int aggregateBy;

    public Aggregator(int aggregationRatio)
    {
      aggregateBy = aggregationRatio;
      for (int i = 0; i < aggBuffer.Length; i++)
      {
        aggBuffer[i] = Array.Empty<short>();
      }
    }

    public short[] Aggregate(short[] data, int index)
    {
      // With a ratio of 4, 2 buffered and 7 new samples give 9, which is 2 groups with remainder
      // 1: 8 samples are aggregated and the last new sample is kept.
      long aggregatedLength = Math.DivRem(aggBuffer[index].Length + data.Length, aggregateBy, out long remainder);
      // With fewer samples than one group, they are appended to the channel buffer and nothing is
      // returned yet.
      if (aggregatedLength == 0)
      {
        Array.Resize(ref aggBuffer[index], aggBuffer[index].Length + data.Length);
        Array.Copy(data, 0, aggBuffer[index], aggBuffer[index].Length - data.Length, data.Length);
        return Array.Empty<short>();
      }

      short[] aggregateData = new short[aggregatedLength * aggregateBy];
      Array.Copy(aggBuffer[index], aggregateData, aggBuffer[index].Length);
      Array.Copy(data, 0, aggregateData, aggBuffer[index].Length, data.Length - remainder);

      aggBuffer[index] = new short[remainder];
      Array.Copy(data, data.Length - remainder, aggBuffer[index], 0, remainder);

      return MinMaxAlgorithm.MinMaxData(aggregateData, 0, aggregateData.Length, aggregateBy);
    }
  }
}
