/*
 * Supplies a default calibration value: the single-axis value only when the interface has exactly
 * one hardware output and the sensor input is not three-axis, otherwise the three-axis value.
 */
using MelnoZa.Common.Interfaces;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
  public class GmCalibrationCalculation : ICalibrationCalculation
  {
    private const double SingleAxisValue = 0.036;
    private const double ThreeAxisValue = 0.108;

    public double GetCalibrationValue( IInterface aInterface, ISensorInput aSensorInput )
    {
      if ( aInterface.HardwareOutputCount == 1 && !aSensorInput.ThreeAxis )
      {
        return SingleAxisValue;
      }

      return ThreeAxisValue;
    }
  }
}
