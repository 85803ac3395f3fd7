using System;
using System.Collections.Generic;
using System.Linq;

using TorleLia.BrivaVik.Core;
using TorleLia.BrivaVik.Core.Units;

using Velbebex.Automotive;
using Velbebex.Automotive.AdvancedConfiguration;

using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Tach
{
    public class RoadSpeedCalculator
    {
        public const int FeetInMile = 5280;

        private readonly VibrationController m_vibrationController;

        /// <summary>
        /// The first order 1 wheel vibration.
        /// In order to work, the wheel circumference has to be assumed to be more or less the same.
        /// </summary>
        private readonly WheelVibration m_wheelVibration;

        /// <summary>
        /// Initializes an instance of the <see cref="RoadSpeedCalculator"/> class.
        /// </summary>
        /// <param name="vibrationController">An instance of vibration controller providing all vibrations
        /// that might be needed.</param>
        public RoadSpeedCalculator(VibrationController vibrationController)
        {
            m_vibrationController = vibrationController;

            m_wheelVibration = m_vibrationController.AllVibrations().OfType<WheelVibration>()
                .FirstOrDefault(x => x.Order.Equals(1f));
        }

        /// <summary>
        /// Given a ratio nd a list of gear ratios, work out the gear that most closely resembles it.
        /// </summary>
        /// <param name="gearRatios">The ratios the gear could be equivalent to.</param>
        /// <param name="ratio">The current ratio that the gear is operating at.</param>
        /// <param name="gear">The gear calculated, zero if it could not be calculated.</param>
        /// <returns>True if the gear could be calculated, false if it could not.</returns>
        /// <remarks>
        /// The tolerances hard coded in this code accept the ratio as accurate if it is within 25%
        /// of the difference between the two gear ratios that represents the boundaries either side
        /// of the planned gear ratio.
        /// </remarks>
        public static bool CalculateGear(IList<double> gearRatios,
                                         double ratio,
                                         out int gear)
        {
            // Iteration stops at a zero or negative next ratio, so unused gear slots are marked
            // with zeros at the end of the list.
            for (int i = 0; i < gearRatios.Count - 1 && gearRatios[i + 1] > 0; ++i)
            {
                // The ratios are expected in descending order, first gear having the largest; a
                // ratio above the current gear ratio matches no gear.
                if (ratio > gearRatios[i])
                {
                    break;
                }
                else if (i + 1 == gearRatios.Count - 1 || gearRatios[i + 2] <= 0 || ratio >= gearRatios[i + 1])
                {
                    // Example: with ratios 3.0 and 2.0 the tolerance is 0.25, so 2.9 gives gear 1,
                    // 2.1 gives gear 2, and 2.5 gives no gear.
                    var tolerance = (gearRatios[i] - gearRatios[i + 1]) / 4;

                    if (gearRatios[i] - ratio < tolerance)
                    {
                        gear = i + 1;
                        return true;
                    }
                    else if (ratio - gearRatios[i + 1] < tolerance)
                    {
                        gear = i + 2;
                        return true;
                    }
                    else
                    {
                        break;
                    }
                }
            }

            // An empty list, a single ratio, or a ratio between gears outside tolerance gives
            // false with gear 0.
            gear = 0;
            return false;
        }

        /// <summary>
        /// Given an Rpm and a road speed, calculate the gear ratio that the car is operating at.
        /// </summary>
        /// <param name="rpm">The current engine rpm.</param>
        /// <param name="roadSpeed">The road speed in some units.</param>
        /// <param name="circumference">The circumference of the tyres attached to the drive wheels.</param>
        /// <param name="finalAxleRatio">The final axle ratio.</param>
        /// <param name="gearRatio">The final gear ratio calculated.</param>
        public static void CalculateGearRatio(double rpm,
                                              VehicleSpeed roadSpeed,
                                              double circumference,
                                              double finalAxleRatio,
                                              out double gearRatio)
        {
            // Stationary.
            if (roadSpeed.Value.Equals(0))
            {
                // The exact-zero check avoids dividing by a zero wheel speed.
                gearRatio = 0;
                return;
            }

            double mph;

            if (roadSpeed.Units.Name == RoadSpeedUnits.Kph.Name)
            {
                mph = roadSpeed.Value.ConvertKphToMph();
            }
            else
            {
                mph = roadSpeed.Value;
            }

            // Wheel rps.
            var rps = mph / 60 * FeetInMile / circumference;

            // Can we turn the wheels at the road speed with a given finalAxleRatio and engine rpm
            gearRatio = rpm / (rps * finalAxleRatio);
        }

        /// <summary>
        /// Given an Rpm and a road speed, calculate the gear that the car is in.
        /// </summary>
        /// <param name="rpm">The current engine rpm.</param>
        /// <param name="roadSpeed">The road speed in some units.</param>
        /// <param name="gear">The final gear calculated, zero when stationary or when it could not be calculated.</param>
        /// <param name="circumference">The circumference of the tyres attached to the drive wheels.</param>
        /// <param name="finalAxleRatio">The final axle ratio.</param>
        /// <param name="gearRatios">The ratios list representing the gear box.</param>
        public static bool GearRatio(double rpm,
                                     VehicleSpeed roadSpeed,
                                     out int gear,
                                     double circumference,
                                     double finalAxleRatio,
                                     IList<double> gearRatios)
        {
            if (roadSpeed.Value.Equals(0))
            {
                gear = 0;
                // Stationary counts as success with gear 0, without consulting the ratio list.
                return true;
            }

            CalculateGearRatio(rpm, roadSpeed, circumference, finalAxleRatio, out var gearRatio);

            return CalculateGear(gearRatios, gearRatio, out gear);
        }

        /// <summary>
        /// Given an engine RPM and gear, work out the road speed.
        /// </summary>
        /// <param name="rpm">The engine rpm.</param>
        /// <param name="gear">The transmission gear.</param>
        /// <returns>The road speed derived from the wheel frequency and circumference.</returns>
        public double CalculateRoadSpeedInMph(double rpm, int gear)
        {
            //
            // Work out the circumference of the wheel.  This is handled by the VibrationController.
            //
            double circumference = m_vibrationController.RelevantWheelCircumferenceForTransmissionDriveType;

            // Get the wheel frequency and work out speed in miles per hours. The wheel Calculate is
            // per minute, so WheelFrequency is revolutions per hour and this gives miles per hour.
            return WheelFrequency(rpm, -1, gear) * circumference / FeetInMile;
        }

        /// <summary>
        /// Calculate the wheel frequency using the first order 1 wheel vibration signal generator.
        /// </summary>
        /// <param name="rpm">The vehicle rpm.</param>
        /// <param name="roadSpeed">The road speed in miles per hour.</param>
        /// <param name="gear">The gear in use.</param>
        /// <returns>The wheel frequency in revolutions per minute</returns>
        /// <remarks>
        /// if 'roadSpeed' provided a value greater than zero, that will be used in preference
        /// of the rpm and gear.
        /// </remarks>
        public double WheelFrequency(double rpm, double roadSpeed, int gear)
        {
            // For example order is 1 and wheel frequency in hertz but hz is rev per second so
            // multiplying by 60 brings it back to revs per minute.
            return m_wheelVibration.Calculate(rpm, roadSpeed, gear) * 60;
        }

        /// <summary>
        /// Given an Rpm and a road speed, calculate the gear that the car is in.
        /// </summary>
        /// <param name="rpm">The current engine rpm.</param>
        /// <param name="roadSpeed">The road speed in some units.</param>
        /// <param name="gear">The final gear calculated.</param>
        /// <returns>True if the gear could be calculated, false if it could not.</returns>
        public bool GearRatio(double rpm,
                              VehicleSpeed roadSpeed,
                              out int gear)
        {
            double circumference = m_vibrationController.RelevantWheelCircumferenceForTransmissionDriveType;

            double finalAxleRatio = RelevantFinalAxleRatio(m_vibrationController.Powertrain);

            var gearRatios = m_vibrationController.Powertrain.Transmission.GearRatios;

            return GearRatio(rpm, roadSpeed, out gear, circumference, finalAxleRatio, gearRatios);
        }

        /// <summary>
        /// Gets the final drive ratio that matters for the context that the vehicle is in based
        /// on the transmission drive type.
        /// </summary>
        /// <param name="powertrain">The powertrain config to use.</param>
        private static double RelevantFinalAxleRatio(IPowertrain powertrain)
        {
            var engine = powertrain.Engine;

            // For a transverse engine the differential ratio applies when the rear wheels are
            // driven; for other orientations it applies when the front wheels are driven.
            if (engine.Position == EnginePosition.Front)
            {
                if (powertrain.Transmission.DriveType.RearWheelsAreDriven())
                {
                    return powertrain.Transmission.DifferentialRatio;
                }
                return powertrain.Transmission.FinalDriveRatio1to4;
            }

            //
            // Otherwise the differential ratio counts when the front wheels are driven and the
            // final drive ratio counts when they are not.
            //
            if (powertrain.Transmission.DriveType.FrontWheelsAreDriven())
            {
                return powertrain.Transmission.DifferentialRatio;
            }
            return powertrain.Transmission.FinalDriveRatio1to4;
        }
    }
}
