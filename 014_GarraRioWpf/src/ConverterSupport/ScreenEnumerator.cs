/*
 * Takes a snapshot of Screen.AllScreens in the same order, keeping each screen's full bounds and
 * working area. The result does not track display changes, so call it again to refresh.
 */
using System;
using System.Windows.Forms;

namespace ConverterSupport
{
	//------------------------------//
	// ScreenEnumerator
	//------------------------------//
	internal static class ScreenEnumerator
	{
		//------------------------------//
		// GetScreens
		//------------------------------//
		public static ScreenCollection GetScreens()
		{
			Screen[] screens = Screen.AllScreens;
			ScreenInfo[] workAreaArray = new ScreenInfo[screens.Length];

			for (Int32 index = 0; index < screens.Length; ++index)
			{
				Screen screen = screens[index];
				workAreaArray[index] = new ScreenInfo(screen.Bounds, screen.WorkingArea);
			}

			return new ScreenCollection(workAreaArray);
		}
	}
}
