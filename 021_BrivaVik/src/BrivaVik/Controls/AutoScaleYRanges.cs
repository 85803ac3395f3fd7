#region Using Directives


#endregion Using Directives


namespace BrivaVik.Controls
{
	/// <summary> Indicates what AutoScale mode the SignalViewCtrl should use. </summary>
	public enum AutoScaleYRanges
	{
		/// <summary> The complete Signal is taken into account. </summary>
		Signal,
		
		/// <summary> Only the visible part is taken into account. </summary>
		Visible
	}
}
