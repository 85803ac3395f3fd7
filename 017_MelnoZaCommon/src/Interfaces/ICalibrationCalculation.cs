/*
 * Computes a calibration value from an interface and a sensor input.
 */
namespace MelnoZa.Common.Interfaces
{
    public interface ICalibrationCalculation
    {
        double GetCalibrationValue(IInterface aInterface, ISensorInput aSensorInput);
    }
}
