/*
 * Translates vehicle description enums into their ATFX counterparts, with one Convert overload per
 * source enum. Members that mean no value, engine configuration None and drive type UnDefined,
 * become null. Any value without a case throws a plain Exception, so adding a member to a source
 * enum needs a matching case here.
 */
using System;
using AtfxTools.AtfxEnums;

namespace NoiseVibrationHarshness.AtfxExport
{
    public static class AtfxValueConversion
    {
        /// <summary>
        /// Each of the four handled transmission types has an ATFX equivalent, so this overload
        /// returns a non-nullable value.
        /// </summary>
        public static TransmissionType Convert(Vibrations.TransmissionGearType value)
        {
            switch (value)
            {
                case Vibrations.TransmissionGearType.Automatic:
                    return TransmissionType.Automatic;
                case Vibrations.TransmissionGearType.Manual:
                    return TransmissionType.Manual;
                case Vibrations.TransmissionGearType.CVT:
                    return TransmissionType.Cvt;
                case Vibrations.TransmissionGearType.Hybrid:
                    return TransmissionType.Hybrid;
                default:
                    throw new Exception("Value conversion failed");
            }
        }

        public static EngineConfiguration? Convert(Vibrations.EngineConfiguration value)
        {
            switch (value)
            {
                case Vibrations.EngineConfiguration.None:
                    return null;
                // Stright maps to the inline engine layout.
                case Vibrations.EngineConfiguration.Stright:
                    return EngineConfiguration.Inline;
                case Vibrations.EngineConfiguration.VConfiguration:
                    return EngineConfiguration.VType;
                case Vibrations.EngineConfiguration.Flat:
                    return EngineConfiguration.Flat;
                default:
                    throw new Exception("Value conversion failed");
            }
        }
        
        /// <summary>
        /// Only diameter and speed measurements are mapped, one to one.
        /// </summary>
        public static PulleyRatioType Convert(VehicleDetails.PulleyValuesMeasurementType value)
        {
            switch (value)
            {
                case VehicleDetails.PulleyValuesMeasurementType.Diameter:
                    return PulleyRatioType.Diameter;
                case VehicleDetails.PulleyValuesMeasurementType.Speed:
                    return PulleyRatioType.Speed;
                default:
                    throw new Exception("Value conversion failed");
            }
        }

        /// <summary>
        /// The return type is nullable so that UnDefined can be exported as an absent drive train
        /// type rather than an error.
        /// </summary>
        public static DriveTrainType? Convert(Vibrations.TransmissionDriveType value)
        {
            switch (value)
            {
                case Vibrations.TransmissionDriveType.FrontWheelDrive:
                    return DriveTrainType.FrontWheelDrive;
                case Vibrations.TransmissionDriveType.RearWheelDrive:
                    return DriveTrainType.RearWheelDrive;
                case Vibrations.TransmissionDriveType.FourWheelDrive:
                    return DriveTrainType.FourWheelDrive;
                case Vibrations.TransmissionDriveType.AllWheelDrive:
                    return DriveTrainType.AllWheelDrive;
                case Vibrations.TransmissionDriveType.UnDefined:
                    return null;
                default:
                    throw new Exception("Value conversion failed");
            }
        }
    }
}
