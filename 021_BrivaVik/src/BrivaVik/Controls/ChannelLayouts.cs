#region Using Directives


#endregion Using Directives


namespace BrivaVik.Controls
{
	/// <summary> Indicates how the SignalViewCtrl arranges its Channels. </summary>
	public enum ChannelLayouts
	{
		/// <summary> Draw all Channels on a single plot. </summary>
		Overlay,
		
		/// <summary> Draw all Channels below each other. </summary>
		Stack,
		
		/// <summary>
		/// Channels are arranged by settings other than Overlay or Stack.
		/// </summary>
		Custom,

		// The names the callers use for the same layouts.
		/// <summary> All Channels on one plot (same as Overlay). </summary>
		Single = Overlay,
		/// <summary> All Channels on one plot, axes left and right (same as Overlay). </summary>
		LeftRight = Overlay,
		/// <summary> Channels below each other (same as Stack). </summary>
		Stacked = Stack
	}
}
