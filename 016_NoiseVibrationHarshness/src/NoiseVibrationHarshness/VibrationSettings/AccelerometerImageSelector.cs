/*
 * Takes the first space-separated word of the name and asks SensorInput for the accelerometer
 * image matching that word and the orientation. It returns null when that word is empty, for
 * example when the name starts with a space.
 */
using System.Drawing;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Axes;
using NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor;

namespace NoiseVibrationHarshness.VibrationSettings
{
    public static class AccelerometerImageSelector
    {
        public static Image GetImageForAccelerometer(string name, Axis axis, AxisOrientation orientation)
        {
            Image axisImage = null;
            string[] validComponents = name.Split(' ');
            if (validComponents.Length > 0)
            {
                if (!string.IsNullOrEmpty(validComponents[0]))
                {
                    axisImage = SensorInput.GetAccelerometerImage(validComponents[0], orientation);
                }
            }

            return axisImage;
        }

    }

}
