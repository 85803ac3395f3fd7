#region Using Directives
using System;
#endregion Using Directives

namespace BrivaVik
{
	/// <summary> Declares an event that is used to indicate that a signal has changed. </summary>
	public delegate void SignalChangedDelegate( object sender, EventArgs e );

	/// <summary> Internally used delegate to expose a class's events. </summary>
	public delegate void ItemEventHandler<T>( object sender, ItemEventArgs<T> args );
}
