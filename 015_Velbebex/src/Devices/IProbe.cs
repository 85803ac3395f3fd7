/*
 * Maps signals and ranges for a probe; PS4000AChannel applies Convert to the hardware range and
 * InvConvert to a requested range.
 */
namespace Velbebex.Devices
{
    public interface IProbe
    {
        string Name { get; }

        BrivaVik.Signals.Signal ConvertI(BrivaVik.Signals.Signal signal);

        BrivaVik.Ranges.RangeD Convert(BrivaVik.Ranges.RangeD range);

        BrivaVik.Ranges.RangeD InvConvert(BrivaVik.Ranges.RangeD range);
    }
}
