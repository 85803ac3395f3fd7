#region Using Directives
#endregion Using Directives

namespace BrivaVik.Measurements
{
	/// <summary> Declares who turning point type it is. </summary>
	public enum TurningPointType
	{
		/// <summary>The TurningPoint is a minimum.</summary>
		Minimum,

		/// <summary>The TurningPoint is a maximum.</summary>
		Maximum
	}
}
