/*
 * Finds an element's rectangle on screen in device pixels. The top-left corner comes from
 * PointToScreen, and the size comes from converting ActualWidth and ActualHeight with
 * WindowPlacementHelper.GetPixelSize.
 */
using System;
using System.Drawing;
using System.Windows;

namespace ConverterSupport
{
	//------------------------------//
	// ElementScreenBounds
	//------------------------------//
	internal static class ElementScreenBounds
	{
		//------------------------------//
		// GetElementScreenBounds
		//------------------------------//
		public static Rectangle GetElementScreenBounds(FrameworkElement window)
		{
			System.Windows.Point pt = window.PointToScreen(new System.Windows.Point(0.0, 0.0));

			// The casts truncate toward zero, so a screen point of 100.7 becomes 100.
			Int32 x = (Int32)pt.X;
			Int32 y = (Int32)pt.Y;
			Int32 width;
			Int32 height;

			WindowPlacementHelper.GetPixelSize(window, window.ActualWidth, window.ActualHeight, out width, out height);

			return new Rectangle(x, y, width, height);
		}
	}
}
