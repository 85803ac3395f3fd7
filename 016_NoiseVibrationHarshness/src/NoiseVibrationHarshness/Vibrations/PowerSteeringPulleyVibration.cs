/*
 * Pulley vibration for the power steering pump. It supplies its pulley value from the engine's
 * pulley values, plus its own name, type and tag, and inherits the checks and the frequency
 * calculation from PulleyVibration.
 */
namespace NoiseVibrationHarshness.Vibrations
{
    public class PowerSteeringPulleyVibration : PulleyVibration
    {
        public PowerSteeringPulleyVibration(VibrationController vibrationController)
            : base(vibrationController)
        {
        }

        public override string DisplayName
        {
            get { return MelnoZa.Common.Properties.Resources.VibrationType_Power_Steering_Pump; }
        }

        public override VibrationType Type
        {
            get { return VibrationType.PowerSteeringPump; }
        }

        public override double? PulleyValue
        {
            // A null value makes the inherited CanCalculate false and makes Calculate return -1.
            get { return VibrationController.Powertrain.Engine.PulleyValues.PowerSteering; }
        }

        public override string Tag
        {
            get { return NoiseVibrationHarshness.Properties.Resources.PowerSteeringPumpVibrationTypeShortName; }
        }
    }
}
