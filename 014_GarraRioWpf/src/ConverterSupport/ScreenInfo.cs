/*
 * Stores one display's two rectangles as read-only values. Bounds is the full screen area that
 * ScreenCollection tests for overlap. WorkingArea is the usable part that Screen.WorkingArea
 * reports, without taskbars and docked toolbars. Rectangle is a struct, so neither value can
 * change after construction.
 */
using System.Drawing;

namespace ConverterSupport
{
	//------------------------------//
	// ScreenInfo
	//------------------------------//
	internal sealed class ScreenInfo
	{
		//------------------------------//
		// Bounds
		//------------------------------//
		private readonly Rectangle _bounds;

		//------------------------------//
		// WorkingArea
		//------------------------------//
		private readonly Rectangle _workingArea;

		//------------------------------//
		// Bounds
		//------------------------------//
		public Rectangle Bounds
		{
			get { return _bounds; }
		}

		//------------------------------//
		// WorkingArea
		//------------------------------//
		public Rectangle WorkingArea
		{
			get { return _workingArea; }
		}

		//------------------------------//
		// ScreenInfo
		//------------------------------//
		internal ScreenInfo(Rectangle bounds, Rectangle workingArea)
		{
			_bounds = bounds;
			_workingArea = workingArea;
		}
	}
}
