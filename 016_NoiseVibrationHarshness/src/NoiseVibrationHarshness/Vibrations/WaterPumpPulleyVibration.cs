/*
 * Describes the water-pump pulley vibration with tag WP. Its pulley value is read from the current
 * powertrain's engine on every access, so it follows the selected vehicle and may be null.
 */
using MelnoZa.Common.Properties;

namespace NoiseVibrationHarshness.Vibrations
{
	public class WaterPumpPulleyVibration : PulleyVibration
	{
		public WaterPumpPulleyVibration(VibrationController vibrationController) : base(vibrationController)
		{
		}

		#region Properties (4) 

		public override string DisplayName
		{
			get { return Resources.VibrationType_WaterPump; }
		}

		public override VibrationType Type
		{
			get { return VibrationType.WaterPumpPulley; }
		}

        public override double? PulleyValue => VibrationController.Powertrain.Engine.PulleyValues.WaterPump;

        public override string Tag
		{
			get { return "WP"; }
		}

		#endregion
	}
}
