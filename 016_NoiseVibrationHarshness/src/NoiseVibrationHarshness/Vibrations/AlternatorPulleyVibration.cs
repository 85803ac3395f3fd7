/*
 * Supplies the alternator pulley as one kind of pulley vibration. Its display name and short tag
 * come from resource strings, and its pulley value is read from the engine's pulley values through
 * the shared vibration controller each time it is accessed.
 */
namespace NoiseVibrationHarshness.Vibrations
{
    using MelnoZa.Common.Properties;
    using NoiseVibrationHarshness.Vibrations;
    using System;
    using System.Resources;

    public class AlternatorPulleyVibration : PulleyVibration
    {
        public AlternatorPulleyVibration(VibrationController vibrationController) : base(vibrationController)
        {
        }

        public override string DisplayName =>
		    MelnoZa.Common.Properties.Resources.VibrationType_Alternator;

		public override VibrationType Type => VibrationType.AlternatorPully;

		public override double? PulleyValue => base.VibrationController.Powertrain.Engine.PulleyValues.Alternator;

		public override string Tag => NoiseVibrationHarshness.Properties.Resources.AlternatorPulleyVibrationTypeShortName;
	}
}
