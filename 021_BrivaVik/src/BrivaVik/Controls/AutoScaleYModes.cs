#region Using Directives


#endregion Using Directives


namespace BrivaVik.Controls
{
	/// <summary> Indicates what AutoScale mode the SignalViewCtrl should use. </summary>
	/// <remarks> This enum is planned for future use. </remarks>
	public enum AutoScaleYModes
	{
		/// <summary> AutoScale does not affect the other Channels. </summary>
		Free,
	}

}
