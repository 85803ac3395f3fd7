/*
 * Pairs a SensorOrientation with a display caption for lists and maps each orientation to an icon.
 * The unqualified Resources alias points at this project's resources, which supply the Unspecified
 * caption and all four icons. The fore/aft, vertical and lateral captions come from the common
 * library's resources instead.
 */
using MelnoZa.Common.Properties;
using System.Drawing;
using Resources = NoiseVibrationHarshness.Properties.Resources;

namespace NoiseVibrationHarshness.VibrationSettings.HardwareConfiguration.Sensor
{
    public class SensorOrientationItem
    {
        public SensorOrientationItem(SensorOrientation sensorOrientation, string text)
        {
            SensorOrientation = sensorOrientation;
            Text = text;
        }

        public SensorOrientation SensorOrientation { get; set; }
        public string Text { get; set; }

        /// <summary>
        /// An orientation outside the four listed cases gets an empty caption rather than an
        /// exception.
        /// </summary>
        public static SensorOrientationItem CreateItem(SensorOrientation sensorOrientation)
        {
            var name = string.Empty;
            switch (sensorOrientation)
            {
                case SensorOrientation.Unspecified:
                    name = Resources.SensorOrientationUnspecified;
                    break;
                case SensorOrientation.ForeAft:
                    name = MelnoZa.Common.Properties.Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Fore_Aft;
                    break;
                case SensorOrientation.Vertical:
                    name = MelnoZa.Common.Properties.Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Vertical;
                    break;
                case SensorOrientation.Lateral:
                    name = MelnoZa.Common.Properties.Resources.NvhChannelConfigBehaviour_ThreeAxisNoMathsResult_Lateral;
                    break;
            }

            return new SensorOrientationItem(sensorOrientation, name);
        }

        /// <summary>
        /// Any orientation not listed returns null, so callers get no image for it.
        /// </summary>
        public static Image GetImage(SensorOrientation sensorOrientation)
        {
            Image image = null;
            switch (sensorOrientation)
            {
                case SensorOrientation.ForeAft:
                    image = Resources.ForeAftOrientationIcon;
                    break;
                case SensorOrientation.Vertical:
                    image = Resources.VerticalOrientationIcon;
                    break;
                case SensorOrientation.Lateral:
                    image = Resources.LateralOrientationIcon;
                    break;
                case SensorOrientation.Unspecified:
                    image = Resources.UnspecifiedOrientationIcon;
                    break;
            }

            return image;
        }
    }
}
