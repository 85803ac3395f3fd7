/*
 * Computes front wheel vibration frequency from road speed when it is known, and otherwise from
 * engine RPM through the gear ratio and the final drive ratio. CanCalculate is true only when the
 * controller reports that front and rear wheel circumferences differ. The static
 * CalculateFrontWheelFrequency needs only a controller, so it can run without an instance.
 */
using System;

namespace NoiseVibrationHarshness.Vibrations
{
    public class FrontWheelVibration : WheelVibration
    {
        public FrontWheelVibration(float order, VibrationController vibrationController)
            : base(order, vibrationController)
        {
        }

        public override string DisplayName
        {
            get { return MelnoZa.Common.Properties.Resources.VibrationType_FrontWheel; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.FrontWheelVibration; }
        }

        public override bool CanCalculate
        {
            get { return !VibrationController.FrontAndRearWheelsHaveSameCircumference; }
        }

        public override string Tag
        {
            get { return NoiseVibrationHarshness.Properties.Resources.FrontWheelVibrationTypeShortName + Order; }
        }

        public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
        {
            // A negative road speed means the speed is unknown. Zero still takes this branch and
            // gives 0.
            if (roadSpeedInMph >= 0) {
                var wheelCircumference = VibrationController.Powertrain.FrontTire.Circumference;
                var roadSpeedInFeetPerHour = roadSpeedInMph * 5280d;
                // Example: 60 mph is 316800 per hour after multiplying by 5280. With circumference
                // 6 and order 1, 316800 / 6 / 60 = 880, which is then multiplied by
                // TireCorrection.
                return Order * roadSpeedInFeetPerHour / wheelCircumference / 60d *
                    VibrationController.Powertrain.FrontTire.TireCorrection;
            }

            // The gear path serves every drive type except rear wheel drive, which returns -1
            // here.
            if (VibrationController.Powertrain.Transmission.DriveType != TransmissionDriveType.RearWheelDrive)
            {
                return CalculateFrontWheelFrequency(VibrationController, engineRpm, gear, Order);
            }

            return -1d;
        }

        public static double CalculateFrontWheelFrequency(VibrationController controller, double rpm, int gear, float order)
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

            //gear ratios don't contain data for this gear
            if (gearRatios.Count < gear) {
                return -1d;
            }

            var gearToIndex = gear - 1;

            //calculate it in terms of gear ratios
            var drivingConstant = controller.Powertrain.Transmission.FinalDriveRatio1to4;

            var gearRatio = drivingConstant * gearRatios[gearToIndex];
            // A zero gear ratio gives 0 instead of dividing. Example: rpm 3000, final drive 4,
            // gear ratio 1.5 gives 3000 / 6 = 500, then times the order. A zero final drive with a
            // nonzero gear ratio gives infinity, which becomes -1 below.
            var engineRpm = gearRatios[gearToIndex] == 0 ? 0 : (rpm / gearRatio);
            var normalFrequency = engineRpm * order;

            return double.IsNaN(normalFrequency) || double.IsInfinity(normalFrequency) ? -1d : normalFrequency;
        }
    }
}
