/*
 * Base for vibrations from belt-driven accessories. Each subclass supplies PulleyValue, and this
 * class turns it, with the crankshaft pulley value and engine RPM, into a frequency. The
 * measurement type decides which value goes on top of the ratio.
 */
using NoiseVibrationHarshness.Properties;
using NoiseVibrationHarshness.VehicleDetails;

namespace NoiseVibrationHarshness.Vibrations
{
	public abstract class PulleyVibration : Vibration
	{
		private const string ApplicableToUrl = "5-1-nvh-ice.html#pulleys";

		protected PulleyVibration(VibrationController vibrationController)
			: base(1, vibrationController)
		{
		}

		public override string ToolTipHeader
		{
			get { return MelnoZa.Common.Properties.Resources.PulleyVibration_ToolTipHeader_Belt_Driven_Accessory_Speed_Related_Vibration; }
		}

		public override bool CanCalculate
		{
			get
			{
				// A crankshaft value of zero or below rules out every pulley vibration before the
				// subclass value is even read.
				if (VibrationController.Powertrain.Engine.PulleyValues.Crankshaft <= 0)
				{
					return false;
				}
				var pulleyValue = PulleyValue;
				return pulleyValue != null && pulleyValue.Value > 0;
			}
		}

		public abstract double? PulleyValue { get; }

		protected override string ToolTipTextUndecorated
		{
			get { return Resources.PulleyVibrationTipText; }
		}

		public static string GetGeneralBeltDrivenHelp()
		{
			return ApplicableToUrl;
		}

		public override string GetHelpLink()
		{
			return ApplicableToUrl;
		}

		public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
		{
			var pulleyValue = PulleyValue;
			if (pulleyValue != null)
			{
				IPowertrain powertrain = VibrationController.Powertrain;
				double crankshaft = powertrain.Engine.PulleyValues.Crankshaft;

				double driven = pulleyValue.Value;
				double normalFrequency;
				if (powertrain.Engine.PulleyValues.PulleyValuesMeasurementType == PulleyValuesMeasurementType.Diameter)
				{
					if (driven == 0)
					{
						return -1d;
					}
					// By diameter, a smaller driven pulley turns faster. Example: 3000 rpm,
					// crankshaft 150, driven 100 gives 4500.
					normalFrequency = engineRpm * crankshaft / driven;
				}
				else
				{
					if (crankshaft == 0)
					{
						return -1d;
					}
					// The ratio is inverted here. Example: 3000 rpm, driven 2, crankshaft 1 gives
					// 6000.
					normalFrequency = engineRpm * driven / crankshaft;
				}

				// Zero divisors are caught above, so only NaN is mapped to -1 here.
				return (!double.IsNaN(normalFrequency) ? normalFrequency : -1d);
			}

			return -1d;
		}
	}
}
