/*
 * Holds one vehicle's identity, drivetrain, tire and pulley-ratio data as a set of values that is
 * filled once through the constructor and then only read back through get-only properties.
 */
namespace AtfxTools.WriterInput
{
    using AtfxEnums;
    using System.Collections.Generic;

    public class Vehicle
    {
        /// <summary>
        /// Takes every value by position and assigns it unchanged, with no validation, range checks
        /// or null checks. Each of the three custom pulley slots is passed as a ratio, then a
        /// description, then a short description, so callers that pass arguments by position must
        /// keep that order for each slot.
        /// </summary>
        public Vehicle(
            string make,
            string model,
            short year,
            string vehicleId,
            TransmissionType transmissionType,
            DriveTrainType? driveTrainType,
            EngineConfiguration? engineConfiguration,
            short cylinders,
            double rearDiffRatio,
            string frontTires,
            string rearTires,
            double tireCorrectionFactor,
            double finalDriveRatioForGears1To4,
            double finalDriveRatioForGears5To6,
            double transferRatio,
            double crankshaftPulleyRatio,
            double waterPumpPulleyRatio,
            double alternatorPulleyRatio,
            double powerSteeringPulleyRatio,
            double acCompressorPulleyRatio,
            double? customPulleyRatio1,
            string customPulleyRatio1Description,
            string customPulleyRatio1ShortDescription,
            double? customPulleyRatio2,
            string customPulleyRatio2Description,
            string customPulleyRatio2ShortDescription,
            double? customPulleyRatio3,
            string customPulleyRatio3Description,
            string customPulleyRatio3ShortDescription,
            PulleyRatioType pulleyRatioType,
            IEnumerable<double> gearRatios)
        {
            this.Make = make;
            this.Model = model;
            this.Year = year;
            this.VehicleId = vehicleId;
            this.TransmissionType = transmissionType;
            this.DriveTrainType = driveTrainType;
            this.EngineConfiguration = engineConfiguration;
            this.Cylinders = cylinders;
            this.RearDiffRatio = rearDiffRatio;
            this.FrontTires = frontTires;
            this.RearTires = rearTires;
            this.TireCorrectionFactor = tireCorrectionFactor;
            this.FinalDriveRatioForGears1To4 = finalDriveRatioForGears1To4;
            this.FinalDriveRatioForGears5To6 = finalDriveRatioForGears5To6;
            this.TransferRatio = transferRatio;
            this.CrankshaftPulleyRatio = crankshaftPulleyRatio;
            this.WaterPumpPulleyRatio = waterPumpPulleyRatio;
            this.AlternatorPulleyRatio = alternatorPulleyRatio;
            this.PowerSteeringPulleyRatio = powerSteeringPulleyRatio;
            this.AcCompressorPulleyRatio = acCompressorPulleyRatio;
            // These assignments are grouped by kind rather than by slot, but each property reads
            // the parameter with its own slot number, so reordering them needs care to keep slots
            // 1, 2 and 3 matched.
            this.CustomPulleyRatio1 = customPulleyRatio1;
            this.CustomPulleyRatio2 = customPulleyRatio2;
            this.CustomPulleyRatio3 = customPulleyRatio3;
            this.CustomPulleyRatio1Description = customPulleyRatio1Description;
            this.CustomPulleyRatio2Description = customPulleyRatio2Description;
            this.CustomPulleyRatio3Description = customPulleyRatio3Description;
            this.CustomPulleyRatio1ShortDescription = customPulleyRatio1ShortDescription;
            this.CustomPulleyRatio2ShortDescription = customPulleyRatio2ShortDescription;
            this.CustomPulleyRatio3ShortDescription = customPulleyRatio3ShortDescription;
            this.PulleyRatioType = pulleyRatioType;
            // Stores the caller's sequence reference without copying or enumerating it. A lazily
            // evaluated sequence therefore runs again each time GearRatios is enumerated, and
            // later changes to a passed collection show through.
            this.GearRatios = gearRatios;
        }

        /// <summary>
        /// Every property is get-only and set only in the constructor, so the references this
        /// object holds never change after construction.
        /// </summary>
        public string Make { get; }

        public string Model { get; }

        public short Year { get; }

        public string VehicleId { get; }

        public TransmissionType TransmissionType { get; }

        /// <summary>
        /// Unlike TransmissionType, the drive train and engine configuration are nullable and can
        /// be null.
        /// </summary>
        public DriveTrainType? DriveTrainType { get; }

        public EngineConfiguration? EngineConfiguration { get; }

        public short Cylinders { get; }

        public double RearDiffRatio { get; }

        public string FrontTires { get; }

        public string RearTires { get; }

        public double TireCorrectionFactor { get; }

        public double FinalDriveRatioForGears1To4 { get; }

        public double FinalDriveRatioForGears5To6 { get; }

        public double TransferRatio { get; }

        public double CrankshaftPulleyRatio { get; }

        public double WaterPumpPulleyRatio { get; }

        public double AlternatorPulleyRatio { get; }

        public double PowerSteeringPulleyRatio { get; }

        public double AcCompressorPulleyRatio { get; }

        /// <summary>
        /// The custom ratios are nullable while their descriptions are plain strings, and nothing
        /// here ties a null ratio to null descriptions or the reverse.
        /// </summary>
        public double? CustomPulleyRatio1 { get; }

        public double? CustomPulleyRatio2 { get; }

        public double? CustomPulleyRatio3 { get; }

        public string CustomPulleyRatio1Description { get; }

        public string CustomPulleyRatio2Description { get; }

        public string CustomPulleyRatio3Description { get; }

        public string CustomPulleyRatio1ShortDescription { get; }

        public string CustomPulleyRatio2ShortDescription { get; }

        public string CustomPulleyRatio3ShortDescription { get; }

        /// <summary>
        /// PulleyRatioType is a required enum value passed separately from the ratios, and this
        /// class does not apply it to them.
        /// </summary>
        public PulleyRatioType PulleyRatioType { get; }

        public IEnumerable<double> GearRatios { get; }
    }
}
