/*
 * Propshaft vibration frequency, derived from an order-1 wheel frequency multiplied by the
 * differential ratio and then by Order. A propshaft counts as present only for a front engine with
 * driven rear wheels, or a non-front engine with driven front wheels. CanCalculate and Ratio apply
 * that same test, and Ratio returns 0 when it fails. Calculate and the static
 * CalculatePropshaftFrequency follow the same steps, with the static one getting its wheel
 * frequency from WheelVibration.CalculateWheelFrequency.
 */
using System;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using Velbebex.Common;
using MelnoZa.Common.Properties;

internal class PropshaftVibration : Vibration
{
	private readonly WheelVibration _wheel;
	private const string ApplicableToUrl = "5-3-nvh-drivetrain.html";

	public PropshaftVibration(float order, VibrationController vibrationController)
		: base(order, vibrationController)
	{
		// The wheel is built at order 1 so that Calculate applies this vibration's own order once
		// instead of twice.
		_wheel = new WheelVibration(1, vibrationController);
	}

	public override string DisplayName
	{
		get { return Resources.VibrationType_Propshaft; }
	}

	public override VibrationType Type
	{
        get { return VibrationType.PropshaftVibration; }
	}

	public override string ToolTipHeader
	{
		get
		{
			// The order is truncated, so 1.5 shows the first order header. Order 0.5 becomes 0
			// and, like orders 4 and up, gets the speed-related header.
			switch ((int)Order)
			{
				case 1:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftFirstOrderHeader;
				case 2:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftSecondOrderHeader;
				case 3:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftThirdOrderHeader;
				default:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftSpeedRelatedHeader;
			}
		}
	}

	public override bool CanCalculate
	{
		// This must stay the same test as in Ratio. If the two disagreed, an enabled vibration
		// would report 0.
		get { return (VibrationController.Powertrain.Engine.Position == EnginePosition.Front && VibrationController.Powertrain.Transmission.DriveType.RearWheelsAreDriven()) || (VibrationController.Powertrain.Engine.Position != EnginePosition.Front && VibrationController.Powertrain.Transmission.DriveType.FrontWheelsAreDriven()); }
	}

	public override string Tag
	{
		get { return NoiseVibrationHarshness.Properties.Resources.PropshaftVibrationTypeShort + Order; }
	}

	protected override string ToolTipTextUndecorated
	{
		get
		{
			switch ((int) Order)
			{
				case 1:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftFirstOrderTipText;
				case 2:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftSecondOrderTipText;
				case 3:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftThirdOrderTipText;
				default:
					return NoiseVibrationHarshness.Properties.Resources.PropshaftSpeedRelatedTipText;
			}
		}
	}

	public static double CalculatePropshaftFrequency(VibrationController controller, double rpm, int gear, float order)
	{
		// Like Calculate, this static path uses an order-1 wheel frequency and applies the order
		// once below.
		double wheelFrequency = WheelVibration.CalculateWheelFrequency(controller, rpm, gear, 1);
		// Example: wheel frequency 10, differential 3.5 and order 2 give 70.
		double normalFrequency = order * Ratio(wheelFrequency, controller.Powertrain.Transmission.DifferentialRatio, controller.Powertrain.Engine.Position, controller.Powertrain.Transmission.DriveType);

		return !double.IsNaN(normalFrequency) ? normalFrequency : -1d;
	}

	public override string GetHelpLink()
	{
		return ApplicableToUrl;
	}

	public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
	{
		double wheelFrequency = _wheel.Calculate(engineRpm, roadSpeedInMph, gear);
		// The wheel result is not checked before it is scaled, so Ratio decides the outcome: 0
		// when there is no propshaft, and -1 for a near-zero ratio.
		double normalFrequency = Order * Ratio(wheelFrequency, VibrationController.Powertrain.Transmission.DifferentialRatio,
			VibrationController.Powertrain.Engine.Position, VibrationController.Powertrain.Transmission.DriveType);

		// Only NaN becomes -1; a -1 from Ratio is also multiplied by the order.
		return !double.IsNaN(normalFrequency) ? normalFrequency : -1d;
	}

	private static double Ratio(double wheelFrequency, double ratio, EnginePosition enginePosition, TransmissionDriveType driveType)
	{
		// A ratio whose absolute value is below 0.001 gives -1, so 0.0005 counts as missing and
		// 0.002 does not.
		return (enginePosition == EnginePosition.Front && driveType.RearWheelsAreDriven()) ||
			   (enginePosition != EnginePosition.Front && driveType.FrontWheelsAreDriven())
			? (Math.Abs(ratio) < 0.001 ? -1d : wheelFrequency * ratio)
			: 0d;
	}
}
