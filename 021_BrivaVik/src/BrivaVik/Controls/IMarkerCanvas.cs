#region Using Directives
using System;
using System.Drawing;
using BrivaVik.Ranges;
#endregion Using Directives

namespace BrivaVik.Controls
{
	/// <summary> An interface for all controls that can hold markers </summary>
	/// <remarks> This interface does not specify any events. </remarks>
	public interface IMarkerCanvas
	{
		/// <summary> The range to transform the x - signal - data to control coordinates </summary>
		/// <remarks> 
		/// Callers are responsible for asserting RangeX and RangeY are never 0 or that an Exception
		/// will be thrown when transforming signal <-> screen
		/// </remarks>
		/// <exception cref="System.Exception">
		///		May throw an Exception if the axis range is not defined (0).
		///	</exception>
		RangeD RangeX { get; }

		/// <summary> The range to transform the y - signal - data to control coordinates </summary>
		/// <remarks> 
		/// Callers are responsible for asserting RangeX and RangeY are never 0 or that an Exception
		/// will be thrown when transforming signal <-> screen
		/// </remarks>
		/// <exception cref="System.Exception">
		///		May throw an Exception if the axis range is not defined (0).
		///	</exception>
		RangeD RangeY { get; }

		/// <summary> The control’s current display rectangle </summary>
		Rectangle DisplayRectangle { get; }

		/// <summary> Convert a signal point to screen coordinates (pixels) </summary>
		Point SignalToScreen( PointD p );

		/// <summary> Convert a signal rectangle to screen coordinates (pixels) </summary>
		Rectangle SignalToScreen( RangeD rangeX, RangeD rangeY );

		/// <summary> Convert a signal x value to screen coordinates (pixels) </summary>
		int SignalToScreenX( double x );

		/// <summary> Convert a signal x range to screen coordinates (pixels) </summary>
		RangeI SignalToScreenX( RangeD rangeX );
		
		/// <summary> Convert a signal y value to screen coordinates (pixels) </summary>
		int SignalToScreenY( double y );

		/// <summary> Convert a signal y range to screen coordinates (pixels) </summary>
		RangeI SignalToScreenY( RangeD rangeY );

		/// <summary> Convert a screen coordinate (pixels) point to signal coordinates </summary>
		PointD ScreenToSignal( Point p );

		/// <summary> Convert a screen coordinate (pixels) x-position to the signal x-value </summary>
		double ScreenToSignalX( int x );

		/// <summary> Convert a screen coordinate (pixels) x-position span to the signal x-value </summary>
		RangeD ScreenToSignalX( RangeI rangeX );

		/// <summary> Convert a screen coordinate (pixels) y-position to the signal y-value </summary>
		double ScreenToSignalY( int y );

		/// <summary> Convert a screen coordinate (pixels) y-position span to the signal y-value </summary>
		RangeD ScreenToSignalY( RangeI rangeY );
	}
}
