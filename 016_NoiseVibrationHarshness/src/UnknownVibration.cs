/*
 * Catch-all vibration used when no known source matches. It divides engine RPM by Order, always
 * reports that it can calculate, and takes its name, tooltip and help page from fixed resources.
 */
using MelnoZa.Common.Properties;
using NoiseVibrationHarshness.Vibrations;

internal class UnknownVibration : Vibration
{
	private const string ApplicableToUrl = "5-4-nvh-other.html";

	public UnknownVibration(float order, VibrationController vibrationController)
		: base(order, vibrationController)
	{
	}

	public override string DisplayName
	{
		get { return Resources.VibrationType_Unknown; }
	}

	public override string ToolTipHeader
	{
		get { return Resources.VibrationType_Unknown; }
	}

	public override VibrationType Type
	{
		get { return VibrationType.Unknown; }
	}

	public override bool CanCalculate
	{
		get { return true; }
	}

	public override string Tag
	{
		// The tag shows Order + 1, so order 0 gives suffix "1" and order 2 gives "3".
		get { return string.Format("{0}{1}", NoiseVibrationHarshness.Properties.Resources.UnknownVibrationShortName, Order + 1); }
	}

	protected override string ToolTipTextUndecorated
	{
		get { return NoiseVibrationHarshness.Properties.Resources.UnknownVibrationTipText; }
	}

	public override double Calculate(double engineRpm, double roadSpeedInMph, int gear)
	{
		// Example: 3000 rpm at order 2 gives 1500. With order 0, positive rpm gives infinity,
		// which is returned as is; only 0 / 0, which is NaN, becomes -1.
		double normalFrequency = engineRpm / Order;

		return double.IsNaN(normalFrequency) ? -1 : normalFrequency;
	}

	public override string GetHelpLink()
	{
		return ApplicableToUrl;
	}
}
