/*
 * Holds a point (X, Y) tagged with a TurningPointType, with explicit conversions to PointD and
 * PointF. Its four static comparison methods fit Comparison<TurningPoint>, so they can be passed
 * to List.Sort or Array.Sort; the Time ones order on X, the Value ones on Y, and each Desc variant
 * swaps its operands to reverse the order.
 */
using System;
using System.Drawing;

namespace BrivaVik.Measurements
{
	public struct TurningPoint
	{
		public double X;

		public double Y;

		public TurningPointType Type;

		public static explicit operator PointD(TurningPoint tp)
		{
			return new PointD(tp.X, tp.Y);
		}

		/// <summary>
		/// Narrows both coordinates to float, so digits beyond float precision are lost.
		/// </summary>
		public static explicit operator PointF(TurningPoint tp)
		{
			return new PointF((float)tp.X, (float)tp.Y);
		}

		public static int ByTimeAsc(TurningPoint tp0, TurningPoint tp1)
		{
			return tp0.X.CompareTo(tp1.X);
		}

		public static int ByTimeDesc(TurningPoint tp0, TurningPoint tp1)
		{
			return tp1.X.CompareTo(tp0.X);
		}

		public static int ByValueAsc(TurningPoint tp0, TurningPoint tp1)
		{
			return tp0.Y.CompareTo(tp1.Y);
		}

		public static int ByValueDesc(TurningPoint tp0, TurningPoint tp1)
		{
			return tp1.Y.CompareTo(tp0.Y);
		}

		public TurningPoint(double x, double y, TurningPointType type)
		{
			X = x;
			Y = y;
			Type = type;
		}

		public override string ToString()
		{
			// Every result ends in ", " so that several points joined together read as a list; the
			// numbers use the current culture.
			return Type.ToString() + "(" + X.ToString() + ", " + Y.ToString() + "), ";
		}
	}
}
