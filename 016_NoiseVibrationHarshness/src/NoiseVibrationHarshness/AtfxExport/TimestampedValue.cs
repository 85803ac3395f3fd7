/*
 * Immutable pairing of a value with the time, in seconds, at which it was recorded.
 */
namespace NoiseVibrationHarshness.AtfxExport
{
  public class TimestampedValue<T>
  {
    private readonly double timeInSeconds;
    private readonly T value;

    public TimestampedValue(double timeInSeconds, T value)
    {
      this.timeInSeconds = timeInSeconds;
      this.value = value;
    }

    public double TimeInSeconds => this.timeInSeconds;

    public T Value => this.value;
  }
}
