/*
 * Declares the two NVH box modes, single or three-axis.
 */
using System;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration;

public enum NvhBoxMode
{
	Single,
	ThreeAxis
}
