#region Using Directives


#endregion Using Directives


namespace BrivaVik
{
	/// <summary> Some common Window Types </summary>
	public enum WindowTypes
	{
		/// <summary>
		/// Window functions that can be chosen for weighting a signal.
		/// </summary>
		Bartlett,
		
		Blackman,
		
		Hamming,
		
		Hann,
		
		Sin,
		
		SinSquare,
		
		Rectangular
	}
}
