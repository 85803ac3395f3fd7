/*
 * Sample rate and count with their limits, an aggregation factor, and Set to apply rate and count
 * together.
 */
namespace Velbebex.Devices
{
    public interface ITimeBase
    {
        BrivaVik.Ranges.RangeD RateLimits { get; }

        double Rate { get; set; }

        BrivaVik.Ranges.RangeL CountLimits { get; }

        long Count { get; set; }

        int Aggregation { get; set; }

        void Set(double rate, long count);
    }
}
