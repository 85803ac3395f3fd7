/*
 * Maps TransmissionDriveType to localized resource strings and to list positions. The shared
 * mapping serves both GetTransmissionConfigurations and FindKey, so a string taken from the array
 * can be turned back into the enum. The index converters use the array's order (front 0, rear 1,
 * four 2, all 3), and every part must keep that order in step.
 */
using System;
using NoiseVibrationHarshness.Properties;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Vibrations
{
    public static class TransmissionConfiguration
    {
        /// <summary>
        /// Built once, when the class is first used, and shared by both lookups.
        /// </summary>
        private static readonly EnumToResourceString resourceMapping = EnumToResourceString.AutoGenerate(Resources.Manager,
            typeof(TransmissionDriveType));

        public static object[] GetTransmissionConfigurations()
        {
            // This order must match both index converters below, or a selected position maps to
            // the wrong drive type.
            return new[]
            {
                resourceMapping.GetResource(TransmissionDriveType.FrontWheelDrive),
                resourceMapping.GetResource(TransmissionDriveType.RearWheelDrive),
                resourceMapping.GetResource(TransmissionDriveType.FourWheelDrive),
                resourceMapping.GetResource(TransmissionDriveType.AllWheelDrive),
            };
        }

        public static TransmissionDriveType FindKey(string resourceString)
        {
            return (TransmissionDriveType)resourceMapping.FindKey(resourceString);
        }

        public static TransmissionDriveType ConvertSelectedIndexToTransmission(int selectedIndex)
        {
            switch (selectedIndex)
            {
                case 0:
                    return TransmissionDriveType.FrontWheelDrive;
                case 1:
                    return TransmissionDriveType.RearWheelDrive;
                case 2:
                    return TransmissionDriveType.FourWheelDrive;
                case 3:
                    return TransmissionDriveType.AllWheelDrive;
                default:
                    // Any index outside 0 to 3 throws a plain Exception that names the index.
                    throw new Exception(
                        string.Format("No transmission configuration found for the index: {0}", selectedIndex));
            }
        }

        public static int ConvertTdtToSelectedIndex(TransmissionDriveType tdt)
        {
            switch (tdt)
            {
                case TransmissionDriveType.FrontWheelDrive:
                    return 0;
                case TransmissionDriveType.RearWheelDrive:
                    return 1;
                case TransmissionDriveType.FourWheelDrive:
                    return 2;
                case TransmissionDriveType.AllWheelDrive:
                    return 3;
                default:
                    // Any enum value other than the four listed throws instead of returning a
                    // position.
                    throw new Exception(string.Format("The transmission configuration {0} could not be translated into an index",
                        tdt));
            }
        }
    }
}
