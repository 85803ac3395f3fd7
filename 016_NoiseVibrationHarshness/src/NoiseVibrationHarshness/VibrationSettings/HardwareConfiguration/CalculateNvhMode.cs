/*
 * Chooses whether an NVH box runs in three-axis or single mode from the sensor setup, the box's
 * position and whether the interface and sensor input together support three axes.
 */
using System;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;
namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration
{
  public static class CalculateNvhMode
  {
    public static NvhBoxMode GetNvhMode ( int nvhBoxIndex, SensorSetup aSensorSetup, Axes.Interface aInterface, SensorInput aSensorInput )
    {
      // With ThreeAxisPlusSingle only box index 0 can be three-axis; e.g. index 1 returns Single
      // even when the hardware allows three axes.
      if ( SensorInterface.IsThreeAxisAvailable( aInterface, aSensorInput ) && ( ( aSensorSetup == SensorSetup.ThreeAxis ) || ( ( aSensorSetup == SensorSetup.ThreeAxisPlusSingle ) && ( nvhBoxIndex == 0 ) ) ) )
      {
        return NvhBoxMode.ThreeAxis;
      }
      else
      {
        return NvhBoxMode.Single;
      }
    }
  }
}
