/*
 * Supplies four extra sensor locations on the rear axle and rear wheels. Each location is paired
 * with a caption and the same -1 to 1 voltage range, and a new list is built on every call.
 */
using System.Collections.Generic;
using MelnoZa.Common;
using MelnoZa.Common.Interfaces;
using NoiseVibrationHarshness.VibrationSettings;
using BrivaVik.Ranges;

namespace NoiseVibrationHarshness.Oem
{
    public class GmAdditionalLocationsLookup : IAdditionalLocationsLookup
    {
        public List<IVoltageRange> GetVoltageRanges(string sensorId)
        {
            // All four entries share this one range instance.
            RangeD normalVoltageRange = new RangeD(-1, 1);
            return new List<IVoltageRange>
            {
                new VoltageRange(normalVoltageRange,Properties.Resources.CaptionDrivetrain,LocationWithinVehicle.RearPassengerSideAxle),
                new VoltageRange(normalVoltageRange,Properties.Resources.CaptionBody,LocationWithinVehicle.RearDriverSideAxle),
                new VoltageRange(normalVoltageRange,Properties.Resources.CaptionChassis,LocationWithinVehicle.RearPassengerSideWheel),
                new VoltageRange(normalVoltageRange,Properties.Resources.CaptionSuspension,LocationWithinVehicle.RearDriverSideWheel)
            };
        }
    }
}
