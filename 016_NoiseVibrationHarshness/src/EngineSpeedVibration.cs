/*
 * Models a vibration whose frequency is engine RPM multiplied by the order, tied to the powertrain
 * held by the VibrationController. Calculate multiplies rpm by Order and maps NaN to -1.
 * CanCalculate limits the order to half the cylinder count. The tooltip body comes from
 * EngineManager.Current: it uses the first listed engine whose configuration and cylinder count
 * match the current engine, and default text when none matches.
 */
using System.Linq;
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.Vibrations;
using NoiseVibrationHarshness.Vibrations.EngineSpeed;

internal class EngineSpeedVibration : Vibration
{
	private const string ApplicableToUrl = "5-1-nvh-ice.html";

	public EngineSpeedVibration(float order, VibrationController vibrationController)
		: base(order, vibrationController)
	{
	}

	public override string DisplayName
	{
		get { return Resources.VibrationType_Engine; }
	}

	public override string ToolTipHeader
	{
		get
		{
			// Order is doubled and truncated so that half orders get their own cases. Order 1
			// gives 2, the first order header. Order 1.5 gives 3, which falls to default and
			// formats the order into the generic header.
			switch ((int)(Order * 2))
			{
				case 2:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedFirstOrderHeader;
				case 4:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedSecondOrderHeader;
				case 6:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedThirdOrderHeader;
				case 8:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedFourthOrderHeader;
				case 10:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedFifthOrderHeader;
				case 12:
					return NoiseVibrationHarshness.Properties.Resources.EngineSpeedSixthOrderHeader;
				default:
					return string.Format(NoiseVibrationHarshness.Properties.Resources.EngineSpeedXOrderHeader, Order);
			}
		}
	}

	public override VibrationType Type
	{
		get { return VibrationType.EngineSpeed; }
	}

	public override bool CanCalculate
	{
		// The comparison is in floating point against half the cylinder count. A 4-cylinder engine
		// allows orders up to 2, and a 5-cylinder engine allows orders up to 2.5.
		get { return Order <= VibrationController.Powertrain.Engine.CylinderCount / 2d; }
	}

	public override string Tag
	{
		get { return NoiseVibrationHarshness.Properties.Resources.EngineSpeedVibrationTypeShortName + Order; }
	}

	protected override string ToolTipTextUndecorated
	{
		get
		{
			// Only the first matching engine in the dictionary's value order is used; with no
			// match the default text is shown instead of throwing.
			var engine = EngineManager.Current.Engines.Values.FirstOrDefault(IsValidEngine);
			return engine != null ? engine.GetVibrationForOrder(Order) : NoiseVibrationHarshness.Properties.Resources.EngineSpeedDefaultText;
		}
	}

	public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
	{
		// Example: 3000 rpm at order 2 gives 6000; a NaN product gives -1, the same no-result
		// value the other vibrations return.
		double normalFrequency = engineRpm * Order;

		return double.IsNaN(normalFrequency) ? -1 : normalFrequency;
	}

	public override string GetHelpLink()
	{
		return ApplicableToUrl;
	}

	private bool IsValidEngine(DatabaseEngine engine)
	{
		return engine.EngineConfiguration == VibrationController.Powertrain.Engine.Configuration &&
			   engine.CylinderCount == VibrationController.Powertrain.Engine.CylinderCount;
	}
}
