/*
 * Extension methods on TransmissionDriveType that report which axles are driven, choose an icon
 * for a drive type and engine position, and give localized names. Both four wheel and all wheel
 * drive count as driving both axles. PropshaftVibration uses the axle checks to decide whether a
 * propshaft exists.
 */
using System.Drawing;
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Vibrations
{
    public static class TransmissionDriveTypeExtensions
    {
        public static bool RearWheelsAreDriven(this TransmissionDriveType driveType)
        {
            // Only front wheel drive and unlisted values give false.
            return driveType == TransmissionDriveType.RearWheelDrive ||
				   driveType == TransmissionDriveType.FourWheelDrive ||
				   driveType == TransmissionDriveType.AllWheelDrive;
        }

        public static bool FrontWheelsAreDriven(this TransmissionDriveType driveType)
        {
            // Only rear wheel drive and unlisted values give false.
            return driveType == TransmissionDriveType.FrontWheelDrive ||
				   driveType == TransmissionDriveType.FourWheelDrive ||
				   driveType == TransmissionDriveType.AllWheelDrive;
        }

        public static Image GetImage(this TransmissionDriveType driveType,
            EnginePosition enginePosition)
        {
            // With a front engine each drive type gets its matching icon. Any other position swaps
            // the front and rear icons: front wheel drive shows the rear icon.
            if (enginePosition == EnginePosition.Front) {
                switch (driveType) {
                    case TransmissionDriveType.FrontWheelDrive:
                        return Resources.FwdIcon;
                    case TransmissionDriveType.RearWheelDrive:
                        return Resources.RwdIcon;
					case TransmissionDriveType.FourWheelDrive:
					case TransmissionDriveType.AllWheelDrive:
                        return Resources.AwdIcon;
                    default:
                        // An unlisted drive type gives null, so callers must allow for a missing
                        // image.
                        return null;
                }
            }

            switch (driveType) {
                case TransmissionDriveType.FrontWheelDrive:
                    return Resources.RwdIcon;
                case TransmissionDriveType.RearWheelDrive:
                    return Resources.FwdIcon;
				case TransmissionDriveType.FourWheelDrive:
					case TransmissionDriveType.AllWheelDrive:
                    return Resources.AwdIcon;
                default:
                    return null;
            }
        }

		public static string GetLocalizedString(this TransmissionDriveType driveType)
		{
			// An unlisted drive type returns the undefined text instead of throwing.
			switch (driveType)
			{
				case TransmissionDriveType.FourWheelDrive:
					return NoiseVibrationHarshness.Properties.Resources.DriveTypeFourWheel;
				case TransmissionDriveType.AllWheelDrive:
					return Resources.DriveTypeAllWheel;
				case TransmissionDriveType.RearWheelDrive:
					return Resources.DriveTypeRearWheel;
				case TransmissionDriveType.FrontWheelDrive:
					return NoiseVibrationHarshness.Properties.Resources.DriveTypeFrontWheel;
				default:
					return NoiseVibrationHarshness.Properties.Resources.DriveTypeUndefined;
			}
		}
	}
}
