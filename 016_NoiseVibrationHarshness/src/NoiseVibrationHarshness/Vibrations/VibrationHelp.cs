/*
 * Maps a vibration type to its general help text from the resources: one text for engine speed,
 * one shared by the three wheel-related types, and one for propshaft. Any other type, such as a
 * pulley, gets null.
 */
using NoiseVibrationHarshness.Properties;

namespace NoiseVibrationHarshness.Vibrations
{
    public class VibrationHelp
    {

        #region Methods (1) 

        // Public Methods (1) 

        public static string GetInformationForVibrationType(VibrationType vibrationType)
        {
            switch (vibrationType)
            {
                case VibrationType.EngineSpeed:
                    return Resources.EngineSpeedDefaultText;
                case VibrationType.FrontWheelVibration:
                case VibrationType.RearWheelVibration:
                case VibrationType.WheelVibration:
                    return Resources.WheelSpeedRelatedTipText;
                case VibrationType.PropshaftVibration:
                    return Resources.PropshaftSpeedRelatedTipText;
            }

            return null;
        }

        #endregion Methods 

    }
}
