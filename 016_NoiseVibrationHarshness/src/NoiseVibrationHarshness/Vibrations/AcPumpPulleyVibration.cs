/*
 * Supplies the air-compressor pulley as one kind of pulley vibration. Its display name and short
 * tag come from resource strings, and its pulley value is read from the engine's pulley values
 * through the shared vibration controller each time it is accessed.
 */
namespace NoiseVibrationHarshness.Vibrations
{
    using MelnoZa.Common.Properties;
    using NoiseVibrationHarshness.Vibrations;
    using System;
    using System.Resources;

    public class AcPumpPulleyVibration : PulleyVibration
    {
        public AcPumpPulleyVibration(VibrationController vibrationController) : base(vibrationController)
        {
        }

        public override string DisplayName =>
		    MelnoZa.Common.Properties.Resources.VibrationType_AC_Pump;

		public override VibrationType Type => VibrationType.ACPumpPully;

		/// <summary>
		/// Wrapped in a nullable to match the base signature, so this always has a value.
		/// </summary>
		public override double? PulleyValue => new double?(base.VibrationController.Powertrain.Engine.PulleyValues.AirCompressor);

		public override string Tag => NoiseVibrationHarshness.Properties.Resources.AcPumpPulleyVibrationTypeShortName;
	}
}
