/*
 * Names a sensor's mounting direction; Unspecified is the default zero value.
 */
namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor
{
	public enum SensorOrientation { Unspecified, ForeAft, Vertical, Lateral }
}
