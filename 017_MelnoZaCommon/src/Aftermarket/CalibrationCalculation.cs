using MelnoZa.Common.Interfaces;

namespace MelnoZa.Common.Aftermarket
{
    /// <summary>
    /// Calculates the calibration value for a sensor input on an interface.
    /// </summary>
    public class CalibrationCalculation : ICalibrationCalculation
    {
        public double GetCalibrationValue(IInterface aInterface, ISensorInput aSensorInput)
        {
            // 0.108 for interfaces with other than one hardware output or for IEPE inputs,
            // otherwise 0.036.
            if (aInterface.HardwareOutputCount != 1 || aSensorInput.IsIepe)
            {
                return 0.108;
            }
            return 0.036;
        }
    }
}
