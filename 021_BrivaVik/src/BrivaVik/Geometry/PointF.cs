using System;

namespace BrivaVik.Geometry
{
	/// <summary>
	/// A point with single-precision coordinates, the float partner of <see cref="PointD"/>. It has
	/// its own namespace so that files importing both BrivaVik and System.Drawing keep meaning
	/// System.Drawing.PointF.
	/// </summary>
	[System.Diagnostics.DebuggerDisplay("({X},{Y})")]
	[Serializable]
	public struct PointF
	{
		public float X;
		public float Y;

		public PointF(float x, float y)
		{
			X = x;
			Y = y;
		}

		public static explicit operator PointF(System.Drawing.PointF p) { return new PointF(p.X, p.Y); }

		public static explicit operator System.Drawing.PointF(PointF p) { return new System.Drawing.PointF(p.X, p.Y); }

		public override string ToString() { return "(" + X + "," + Y + ")"; }
	}
}
