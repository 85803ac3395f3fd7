/*
 * Holds a read-only list of screens and picks the one that a rectangle or visible element overlaps
 * most. Element lookups measure the element's pixel bounds through ElementScreenBounds. The
 * lookups return -1 or null when no screen overlaps.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Drawing;
using System.Windows;

namespace ConverterSupport
{
	//------------------------------//
	// ScreenCollection
	//------------------------------//
	internal sealed class ScreenCollection : ReadOnlyCollection<ScreenInfo>
	{
		//------------------------------//
		// ScreenCollection
		//------------------------------//
		public ScreenCollection(IList<ScreenInfo> list)
			: base(list)
		{
		}

		//------------------------------//
		// GetScreenForRect
		//------------------------------//
		public ScreenInfo GetScreenForRect(Rectangle bounds)
		{
			Int32 index = GetLargestIntersectionIndex(bounds);
			ScreenInfo workingArea = null;

			if (index >= 0)
			{
				workingArea = Items[index];
			}

			return workingArea;
		}

		//------------------------------//
		// GetLargestIntersectionIndex
		//------------------------------//
		public Int32 GetLargestIntersectionIndex(Rectangle bounds)
		{
			// Area starts at 0 and the comparison is strict, so non-overlapping screens never win
			// and ties keep the earlier screen. For example, overlaps of 200x100 on screen 0 and
			// 100x200 on screen 1 both give 20000, so the result is 0.
			Int64 area = 0;
			Int32 index = -1;

			for (Int32 i = 0; i < Count; ++i)
			{
				ScreenInfo test = Items[i];

				Rectangle intersect = Rectangle.Intersect(bounds, test.Bounds);
				// Rectangle.Intersect returns an empty rectangle when there is no overlap, giving
				// an area of 0.
				Int64 testArea = intersect.Height * intersect.Width;

				if (testArea > area)
				{
					area = testArea;
					index = i;
				}
			}

			return index;
		}

		//------------------------------//
		// GetElementScreenIndex
		//------------------------------//
		public Int32 GetElementScreenIndex(FrameworkElement window)
		{
			Int32 index = -1;

			// Null or hidden elements return -1 without being measured, because PointToScreen
			// needs an element connected to the display.
			if ((window != null) && (window.IsVisible))
			{
				Rectangle bounds = ElementScreenBounds.GetElementScreenBounds(window);
				index = GetLargestIntersectionIndex(bounds);
			}

			return index;
		}

		//------------------------------//
		// GetElementScreen
		//------------------------------//
		public ScreenInfo GetElementScreen(FrameworkElement window)
		{
			Int32 index = GetElementScreenIndex(window);
			ScreenInfo workingArea = null;

			if (index >= 0)
			{
				workingArea = base[index];
			}

			return workingArea;
		}
	}
}
