using MelnoZa.Common.Controls;

namespace CylinderBalance.Controls
{
	/// <summary>
	/// The signal quality meter beside the RPM meter: the analysis score (0 to 1, from
	/// CylinderMetrics.CalculateScore) drawn as a horizontal bar.
	/// </summary>
	public class SignalQualityMeterControl : EqualiserControl
	{
		public SignalQualityMeterControl()
		{
			Horizontal = true;
			Min = 0;
			Max = 1;
		}
	}
}
