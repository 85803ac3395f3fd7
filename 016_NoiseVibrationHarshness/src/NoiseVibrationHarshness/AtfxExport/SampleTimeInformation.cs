/*
 * Derives a recording's sampling step from the timestamps of its first two samples and uses it to
 * convert between times, sample indices and buffer lengths; the values are fixed once constructed.
 */
namespace NoiseVibrationHarshness.AtfxExport
{
  using System;

  public class SampleTimeInformation
  {
    private readonly double timeOfFirstSampleInSeconds;
    private readonly double timeOfSecondSampleInSeconds;
    private readonly int largestSampleBufferLength;

    public SampleTimeInformation(double timeOfFirstSampleInSeconds, double timeOfSecondSampleInSeconds, int largestSampleBufferLength)
    {
      this.timeOfFirstSampleInSeconds = timeOfFirstSampleInSeconds;
      this.timeOfSecondSampleInSeconds = timeOfSecondSampleInSeconds;
      this.largestSampleBufferLength = largestSampleBufferLength;
    }

    public double TimeOfFirstSampleInSeconds => this.timeOfFirstSampleInSeconds;

    public double TimeOfSecondSampleInSeconds => this.timeOfSecondSampleInSeconds;

    public double TimeBetweenSamplesInSeconds => TimeOfSecondSampleInSeconds - TimeOfFirstSampleInSeconds;

    /// <summary>
    /// With samples at 0.0 and 0.001 this gives 1000; equal timestamps give a zero step and an
    /// infinite rate.
    /// </summary>
    public double SamplesPerSecond => 1.0 / TimeBetweenSamplesInSeconds;

    public int LargestSampleBufferLength => this.largestSampleBufferLength;

    /// <summary>
    /// With a 0.001 step, a buffer of 4096 samples spans 4.096 seconds.
    /// </summary>
    public double LargestSampleBufferLengthInSeconds => LargestSampleBufferLength * TimeBetweenSamplesInSeconds;

    public int GetRoundedSampleIndexForTime(double timeInSeconds)
    {
      // The offset from the first sample is divided by the step and rounded with Math.Round's
      // default to-even rule: with a 0.001 step, 0.0125 gives 12.5 and rounds to 12.
      return (int)Math.Round((timeInSeconds - TimeOfFirstSampleInSeconds) / TimeBetweenSamplesInSeconds);
    }
  }
}
