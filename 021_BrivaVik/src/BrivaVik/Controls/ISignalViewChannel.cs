/*
 * Declares one channel's settings in a signal view: how its signal is drawn and scaled, which x
 * and y ranges and y axis it uses, and whether it shows.
 */
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Ranges;
using BrivaVik.Signals;
using System.Collections.Generic;

namespace BrivaVik.Controls
{
    public interface ISignalViewChannel
    {
        string Text { get; set; }
        Pen Pen { get; set; }
        DrawingMethods DrawingMethod { get; set; }
        bool AutoScale { get; set; }
        bool SeparateRangeX { get; set; }
        bool AutoScaleX { get; set; }
		RangeD RangeX { get; set; }
		bool SeparateRangeY { get; set; }
		bool AutoScaleY { get; set; }
		RangeD RangeY { get; set; }
		int AxisYIndex { get; set; }
		bool Visible { get; set; }

		Signal Signal { get; set; }
		/// <summary>
		/// Get-only, so callers change the markers through this list rather than replacing it.
		/// </summary>
		IList<Marker> Marker { get; }
	}
}
