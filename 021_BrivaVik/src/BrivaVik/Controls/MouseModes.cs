#region Using Directives
#endregion Using Directives

namespace BrivaVik.Controls
{
	/// <summary>
	/// Specifies what is being done while the mouse is down and is moved over the signalview.
	/// </summary>
	public enum MouseModes
	{
		/// <summary> Mouse movements have no effect on the plot. </summary>
		None,

		/// <summary> Only markers are being set. </summary>
		Cursor,

		/// <summary> The mouse is used to zoom. </summary>
		Zoom,

		/// <summary> User is holding down a mouse-button and moves the mouse,
		/// user is responsible to handle this! </summary>
		User,

		// The names the view and its callers use for the same modes.
		/// <summary> Markers are being moved (same as Cursor). </summary>
		Marker = Cursor,
		/// <summary> Zooming; the direction comes from MouseZooming (same as Zoom). </summary>
		zoom = Zoom,
		Zooming = Zoom,
		MouseToZoomX = Zoom,
		ZoomShiftX = Zoom,
		ZoomVertical = Zoom,
		/// <summary> The caller handles the mouse itself (same as User). </summary>
		Custom = User,
		PointInspection = User
	}
}
