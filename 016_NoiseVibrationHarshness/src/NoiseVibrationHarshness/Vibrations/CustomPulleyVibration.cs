/*
 * Represents one user-defined pulley by its position in the engine's custom pulley collection,
 * rather than by holding the pulley itself. Each property looks the pulley up again when accessed,
 * so edits to the collection show through. An index past the end yields a null value and a
 * placeholder name and tag.
 */
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using System;
using System.Linq;
using System.Resources;
namespace NoiseVibrationHarshness.Vibrations
{
	public class CustomPulleyVibration : PulleyVibration
	{
		private int customPulleyValueIndex;

		public override string DisplayName
		{
			get
			{
				CustomPulley customPulley = GetCustomPulley();
				// A whitespace-only name also falls back to the placeholder text; Tag applies the
				// same rule to ShortName.
				if (customPulley == null || customPulley.Name.Trim().Length == 0)
				{
					return NoiseVibrationHarshness.Properties.Resources.UnnamedCustomPulleyText;
				}
				return customPulley.Name;
			}
		}

		public override VibrationType Type => VibrationType.CustomPulley;

		public override double? PulleyValue => GetCustomPulley()?.Value;

		public override string Tag
		{
			get
			{
				CustomPulley customPulley = GetCustomPulley();
				if (customPulley == null || customPulley.ShortName.Trim().Length == 0)
				{
					return NoiseVibrationHarshness.Properties.Resources.UnnamedCustomPulleyText;
				}
				return customPulley.ShortName;
			}
		}

		public int CustomPulleyValueIndex
		{
			get
			{
				return customPulleyValueIndex;
			}
			private set
			{
				customPulleyValueIndex = value;
			}
		}

		public CustomPulleyVibration(VibrationController vibrationController, int customPulleyValueIndex)
			: base(vibrationController)
		{
			CustomPulleyValueIndex = customPulleyValueIndex;
		}

		private CustomPulley GetCustomPulley()
		{
			CustomPulleyCollection customPulleys = base.VibrationController.Powertrain.Engine.PulleyValues.CustomPulleys;
			// Only the upper bound is checked; with two custom pulleys, index 2 returns null
			// rather than throwing.
			if (CustomPulleyValueIndex < customPulleys.Count)
			{
				return customPulleys[CustomPulleyValueIndex];
			}
			return null;
		}
	}
}
