/*
 * Maps vibration types to the fixed colours used to tint the detailed vibration table. Four types
 * have their own colour: engine speed, wheel and front wheel (shared), propshaft, and rear wheel.
 * Every other type, listed or not, gets the system control colour.
 */
using System.Drawing;
using NoiseVibrationHarshness.Gui.Diagram.ViewModels;
using NoiseVibrationHarshness.VibrationSettings;
using NoiseVibrationHarshness.Vibrations;

internal static class VibrationColors
{
    internal static readonly Color EngineSpeedColor = Color.FromArgb(red: 237, green: 50, blue: 149);
    internal static readonly Color WheelColor = Color.FromArgb(red: 135, green: 179, blue: 217);
    internal static readonly Color PropshaftColor = Color.FromArgb(red: 252, green: 216, blue: 4);
    internal static readonly Color RearWheelColor = Color.FromArgb(red: 242, green: 160, blue: 116);

    internal static Color GetColorFor(VibrationType vibrationType)
    {
        // Read on each call, so the fallback follows the current system colour scheme.
        Color controlColor = SystemColors.Control;
        switch (vibrationType)
        {
            case VibrationType.None:
            case VibrationType.AxleVibration:
            case VibrationType.WaterPumpPulley:
            case VibrationType.AlternatorPully:
            case VibrationType.ACPumpPully:
            case VibrationType.PowerSteeringPump:
            case VibrationType.Unknown:
            case VibrationType.UserDefined:
            case VibrationType.CustomPulley:
            case VibrationType.CustomVibration:
                return controlColor;
            case VibrationType.EngineSpeed:
                return EngineSpeedColor;
            // Front wheel and generic wheel vibration share one colour, while rear wheel has its
            // own.
            case VibrationType.WheelVibration:
            case VibrationType.FrontWheelVibration:
                return WheelColor;
            case VibrationType.PropshaftVibration:
                return PropshaftColor;
            case VibrationType.RearWheelVibration:
                return RearWheelColor;
            // Any enum value not named above gets the same fallback as the explicit list.
            default:
                return controlColor;
        }
    }
}
