/*
 * Computes rear wheel vibration frequency from road speed when it is known, and otherwise from
 * engine RPM through the gear ratio and the differential ratio. CanCalculate is true only when
 * front and rear wheel circumferences differ. The static CalculateRearWheelFrequency needs only a
 * controller, so it can run without an instance.
 */
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    public class RearWheelVibration : WheelVibration
    {
        public RearWheelVibration(float order, VibrationController vibrationController)
            : base(order, vibrationController)
        {
        }

        public override string DisplayName
        {
            get { return MelnoZa.Common.Properties.Resources.VibrationType_RearWheel; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.RearWheelVibration; }
        }

        public override bool CanCalculate
        {
            get { return !VibrationController.FrontAndRearWheelsHaveSameCircumference; }
        }

        public override string Tag
        {
            get { return NoiseVibrationHarshness.Properties.Resources.RearWheelVibrationTypeShortName + Order; }
        }

        public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
        {
            // A negative road speed means the speed is unknown; zero takes this branch and gives
            // 0.
            if (roadSpeedInMph >= 0) {
                var wheelCircumference = VibrationController.Powertrain.RearTire.Circumference;
                // Example: 30 mph, circumference 4, order 2 gives 2 * 30 * 5280 / 4 / 60 = 1320,
                // which is then multiplied by TireCorrection.
                return Order * roadSpeedInMph * 5280d / wheelCircumference / 60d *
                    VibrationController.Powertrain.RearTire.TireCorrection;
            }

            // The gear path serves every drive type except front wheel drive, which returns -1.
            if (VibrationController.Powertrain.Transmission.DriveType != TransmissionDriveType.FrontWheelDrive)
            {
                return CalculateRearWheelFrequency(VibrationController, engineRpm, gear, Order);                
            }

            return -1d;
        }

        public static double CalculateRearWheelFrequency(VibrationController controller, double rpm, int gear, float order)
        {
            // A negative gear throws ArgumentException, and gear 0 is treated as neutral and
            // returns 0.
            if (gear < 0) {
                throw new ArgumentException(string.Format("Gear number {0} is invalid", gear), "gear");
            }

            //check for neutral
            if (gear == 0) {
                return 0d;
            }

            var gearRatios = controller.Powertrain.Transmission.GearRatios;

            //gear ratios don't contain data
            if (gearRatios.Count < gear) {
                return -1d;
            }

            var gearToIndex = gear - 1;

            //calculate it in terms of gear ratios
            var drivingConstant = controller.Powertrain.Transmission.DifferentialRatio;

            var gearRatio = drivingConstant * gearRatios[gearToIndex];
            // A zero gear ratio gives 0. Example: rpm 2400, differential 3, gear ratio 2 gives
            // 2400 / 6 = 400, then times the order; an infinite or NaN product becomes -1.
            var engineRpm = gearRatios[gearToIndex] == 0 ? 0 : (rpm / gearRatio);
            var normalFrequency = engineRpm * order;

            return double.IsNaN(normalFrequency) || double.IsInfinity(normalFrequency) ? -1d : normalFrequency;
        }
    }
}
