#region Using Directives


#endregion Using Directives

namespace BrivaVik.Measurements
{
	/// <summary> Declares which crossings are taken into account. </summary>
	public enum CrossingTypes
	{
		/// <summary>
		/// Positive and Negative choose one crossing direction; Both counts either.
		/// </summary>
		Positive,
		Negative,
		Both
	}
}
