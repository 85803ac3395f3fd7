#region Using Directives
#endregion Using Directives


namespace BrivaVik.Controls
{
	/// <summary>
	/// Specifies what functions the SignalViewCtrl's Axis uses when the
	/// mouse is down and is moved over the Axis.
	/// </summary>
	public enum AxisMouseModes
	{
		/// <summary>No Mouse action will be performed.</summary>
		None,

		/// <summary> Mouse movements will move the axis. </summary>
		Pan,

		// The names the view uses for the same mode.
		/// <summary> Mouse movements will move the axis (same as Pan). </summary>
		Translate = Pan,
		/// <summary> Dragging moves the axis range (same as Pan). </summary>
		DragRange = Pan
	}

}
