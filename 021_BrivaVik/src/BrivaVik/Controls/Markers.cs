/*
 * Concrete overlay markers built on Marker: single lines, vertical and horizontal reference lines,
 * double-headed arrows with a caption, filled rectangles and full-height or full-width bands. Each
 * reports its extent in signal units through RangeX and RangeY. In OnPaint each converts that
 * extent with the supplied MarkerScreenArgs before drawing with GDI+. Several markers fill an axis
 * they leave open with a range built from lookup constants.
 */
using System;
using System.Drawing;
using System.Windows.Forms;
using BrivaVik.Ranges;

namespace BrivaVik.Controls {
	#region class Line
	public class Line : Marker {
		/// <summary>
		/// The extent is taken straight from the two endpoints, in the order given.
		/// </summary>
		public override RangeD			RangeX { get { return new RangeD(p0.X, p1.X); } }
		public override RangeD			RangeY { get { return new RangeD(p0.Y, p1.Y); } }
		
		private Pen						pen;
		private PointD					p0, p1;
		
		public Line()											: base(Color.Transparent, SystemColors.ControlText) {
			// The pen takes the fore color set by the base constructor, which runs first.
			pen							= new Pen(foreColor);
		}
		public Line(PointD p0, PointD p1)						: this() { this.p0 =p0; this.p1 = p1; }

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
			Graphics g					= args.Graphics;
			// Each endpoint is mapped on its own, so infinite ends still yield a line toward the
			// screen edge.
			g.DrawLine(pen, screen.FromSignal(p0), screen.FromSignal(p1));
		}
	}
	#endregion

	#region class VerticalLine : Marker
	public class VerticalLine : Marker {
		public Pen						Pen { get; set; }
		public override RangeD			RangeX { get { return new RangeD(x, x); } }
		public override RangeD			RangeY { get { return new RangeD(rangeY); } }

		private double					x;
		/// <summary>
		/// Default vertical extent, built from lookup constants, used unless the two-argument
		/// constructor replaces it.
		/// </summary>
		protected RangeD				rangeY = new RangeD(Lookup.IntConstants.GetDouble(56), Lookup.IntConstants.GetDouble(19));
		
		public VerticalLine()                                   : base(Color.Transparent, SystemColors.ControlText) { 
			Pen							= new Pen(foreColor);
	 		Cursor						= Cursors.VSplit; 
		}
		public VerticalLine(double x)							: this() { this.x = x; }
		public VerticalLine(double x, RangeD rangeY)			: this(x)	{ this.rangeY = rangeY; }

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen)
		{
			Graphics g					= args.Graphics;
			// A NaN position is skipped because it has no screen column; infinities are still
			// drawn, placed just past the edge by FromSignalX.
			if (!Double.IsNaN(x)) {
				int ax					= screen.FromSignalX(x);
				RangeI yd				= screen.FromSignalY(rangeY);
				g.DrawLine(Pen, ax, yd.Low, ax, yd.High);
			}
		}
	}
	#endregion

	#region class HorizontalLine : Marker
	public class HorizontalLine : Marker {
		public Pen						Pen { get; set; }
		public override RangeD			RangeX { get { return new RangeD(rangeX); } }
		public override RangeD			RangeY { get { return new RangeD(y, y); } }

		private RangeD					rangeX		= new RangeD();
		private double					y;
		
		public HorizontalLine()                                 : base(Color.Transparent, SystemColors.ControlText) {
			// Pens.Black is a shared stock pen whose properties cannot be changed, so assign a new
			// Pen rather than altering this one.
			Pen							= Pens.Black;
	 		Cursor						= Cursors.HSplit; 
		}
		public HorizontalLine(double y)							: this() { 
			Pen							= Pens.Black;
			// This constructor gives the line a lookup-constant horizontal extent, whereas the
			// parameterless one leaves rangeX as a default-constructed RangeD.
			rangeX						= new RangeD(Lookup.IntConstants.GetDouble(56), Lookup.IntConstants.GetDouble(19));
			this.y						= y; 
		}
		public HorizontalLine(double y, RangeD rangeX)			: this() { 
			Pen							= Pens.Black;
			this.rangeX					= rangeX;
			this.y						= y; 
		}

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen)
		{
			Graphics g					= args.Graphics;
			// The line spans the mapped X extent at the single mapped row of y.
			RangeI xd					= screen.FromSignalX(rangeX);
			int ay						= screen.FromSignalY(y);
			g.DrawLine(Pen, xd.Low, ay, xd.High, ay);
		}
	}
	#endregion

	#region class Arrow : Marker
	/// <summary>
	/// Shared endpoint storage for arrows; the points are fixed at construction and exposed
	/// read-only.
	/// </summary>
	public abstract class Arrow : Marker {
		public PointD					Point1 { get { return point1; } }
		public PointD					Point2 { get { return point2; } }
		protected PointD				point1, point2;
		
		protected Arrow(PointD point1, PointD point2) { this.point1 = point1; this.point2 = point2; }
		protected Arrow(PointD point1, PointD point2, string text) : base(text) { this.point1 = point1; this.point2 = point2; }
	}
	#endregion

    #region class HorizontalArrow : Arrow
    public class HorizontalArrow : Arrow {
        public override RangeD			RangeX { get { return new RangeD(point1.X, point2.X); } }
		public override RangeD			RangeY { get { return new RangeD(point1.Y, point2.Y); } }

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
			Graphics g					= args.Graphics;
			// Only the X span of the two points is drawn; High is pulled in by a lookup constant
			// before the size tests.
			RangeI x					= screen.FromSignalX(new RangeD(point1.X, point2.X));
			x.High						-= Lookup.IntConstants.GetInt32(0);
			// Nothing is drawn unless the span is longer than a lookup-constant margin and, after
			// that margin, still has room for the measured caption width.
			if (x.Length>Lookup.IntConstants.GetInt32(38)) {
				SizeF size				= g.MeasureString(text, font);
				if ((float)(x.Length-Lookup.IntConstants.GetInt32(38))>size.Width) {
					// Equal Y values map directly; otherwise the row comes from the sum of both Y
					// values divided by a lookup constant.
					int y				= (point1.Y==point2.Y) ? 
											screen.FromSignalY(point1.Y) : screen.FromSignalY((point1.Y+point2.Y)/Lookup.IntConstants.GetDouble(1));
					// The caption sits above the shaft (y minus text height), shifted from x.Low
					// by a fraction of the span minus the same fraction of the text width, both
					// fractions taken from lookup constants.
					g.DrawString(text, font, new SolidBrush(foreColor), new System.Drawing.PointF(x.Low + (x.Length/Lookup.IntConstants.GetSingle(4) - size.Width/Lookup.IntConstants.GetSingle(4)), y-size.Height));
							// The shaft comes first, then two short diagonal strokes at each end
							// meet the shaft to form arrowheads; stroke length comes from a lookup
							// constant.
							g.DrawLine(new Pen(foreColor), x.Low, y, x.High, y);
							g.DrawLine(new Pen(foreColor), x.Low, y, x.Low+Lookup.IntConstants.GetInt32(5), y+Lookup.IntConstants.GetInt32(5));
							g.DrawLine(new Pen(foreColor), x.Low, y, x.Low+Lookup.IntConstants.GetInt32(5), y-Lookup.IntConstants.GetInt32(5));
							g.DrawLine(new Pen(foreColor), x.High, y, x.High-Lookup.IntConstants.GetInt32(5), y+Lookup.IntConstants.GetInt32(5));
							g.DrawLine(new Pen(foreColor), x.High, y, x.High-Lookup.IntConstants.GetInt32(5), y-Lookup.IntConstants.GetInt32(5));
				}
			}
		}

        public                          HorizontalArrow(PointD point1, PointD point2) : base(point1, point2) { }
		public							HorizontalArrow(PointD point1, PointD point2, string text) : base(point1, point2, text) { }
    }
    #endregion

    #region class VerticalArrow : Arrow
    public class VerticalArrow : Arrow {
        public override RangeD			RangeX { get { return new RangeD(point1.X, point2.X); } }
		public override RangeD			RangeY { get { return new RangeD(point1.Y, point2.Y); } }

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {
		}

        public                          VerticalArrow(PointD point1, PointD point2) : base(point1, point2) { }
    }
    #endregion

	#region class Area : Marker
	public class Area : Marker {
		public override RangeD			RangeX { get { return rangeX; } }
		public override RangeD			RangeY { get { return rangeY; } }
		
		private RangeD					rangeX		= new RangeD();
		private RangeD					rangeY		= new RangeD();
		
		private Pen						pen;
		private Brush					brush;
		
		/// <summary>
		/// The back color is the system highlight color with its alpha replaced by a lookup
		/// constant, and the fill brush is built from it once.
		/// </summary>
		public Area()											: base(Color.FromArgb(Lookup.IntConstants.GetInt32(1), SystemColors.Highlight), SystemColors.ControlText) {
			pen							= new Pen(foreColor);
			brush						= new SolidBrush(backColor);
		}
		public Area(RangeD rangeX, RangeD rangeY)				: this() { 
			this.rangeX					= rangeX;
			this.rangeY					= rangeY; 
		}

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen)
		{
			Graphics g					= args.Graphics;
			RangeI xd					= screen.FromSignalX(rangeX);
			RangeI yd					= screen.FromSignalY(rangeY);
			// Fill first, then outline, so the border is not covered by the fill; width and height
			// come from the mapped ranges' lengths.
			g.FillRectangle(brush, xd.Low, yd.Low, xd.Length, yd.Length);
			g.DrawRectangle(pen, xd.Low, yd.Low, xd.Length, yd.Length);
		}
	}
	#endregion

	#region class VerticalBand : Marker
	public class VerticalBand : Marker {
		public override RangeD			RangeX { get { return rangeX; } }
		public override RangeD			RangeY { get { return new RangeD(rangeY); } }

		protected RangeD				rangeX		= new RangeD();
		/// <summary>
		/// Static and readonly: every band shares one fixed vertical extent from lookup constants,
		/// so only the X range varies per instance.
		/// </summary>
		private static readonly RangeD	rangeY		= new RangeD(Lookup.IntConstants.GetDouble(56), Lookup.IntConstants.GetDouble(19));
		
		private Pen						pen;
		private Brush					brush;
		
		public VerticalBand()									: base(Color.FromArgb(Lookup.IntConstants.GetInt32(96), SystemColors.Highlight), SystemColors.ControlText) {
			pen							= new Pen(foreColor);
			brush						= new SolidBrush(backColor);
		}
		public VerticalBand(RangeD rangeX)						: this() { 
			this.rangeX					= rangeX;
		}

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {

			Graphics g					= args.Graphics;
			RangeI xd					= screen.FromSignalX(rangeX);
			RangeI yd					= screen.FromSignalY(rangeY);
			// The band is filled, then outlined only along its two vertical edges; the horizontal
			// edges are left open.
			g.FillRectangle(brush, xd.Low, yd.Low, xd.Length, yd.Length);
			g.DrawLine(pen, xd.Low,  yd.Low,  xd.Low,  yd.High);
			g.DrawLine(pen, xd.High, yd.Low,  xd.High, yd.High);
		}
	}
	#endregion

	#region class HorisontalBand : Marker
	public class HorisontalBand : Marker {
		public override RangeD			RangeX { get { return new RangeD(rangeX); } }
		public override RangeD			RangeY { get { return rangeY; } }

		/// <summary>
		/// Mirror of VerticalBand: the horizontal extent is one static range shared by every
		/// instance, and only rangeY varies.
		/// </summary>
		private static readonly RangeD	rangeX = new RangeD(Lookup.IntConstants.GetDouble(56), Lookup.IntConstants.GetDouble(19));
		private RangeD					rangeY = new RangeD();
		
		private Pen						pen;
		private Brush					brush;
		
		public HorisontalBand()									: base(Color.FromArgb(Lookup.IntConstants.GetInt32(96), SystemColors.Highlight), SystemColors.ControlText) {
			pen							= new Pen(foreColor);
			brush						= new SolidBrush(backColor);
		}
		public HorisontalBand(RangeD rangeY)					: this() { 
			this.rangeY					= rangeY;
		}

		protected override void OnPaint(PaintEventArgs args, MarkerScreenArgs screen) {

			Graphics g					= args.Graphics;
			RangeI xd					= screen.FromSignalX(rangeX);
			RangeI yd					= screen.FromSignalY(rangeY);
			// Fill, then draw only the two horizontal edges across the full mapped width.
			g.FillRectangle(brush, xd.Low, yd.Low, xd.Length, yd.Length);
			g.DrawLine(pen, xd.Low,  yd.Low,  xd.High, yd.Low);
			g.DrawLine(pen, xd.Low,  yd.High, xd.High, yd.High);

		}
	}
#endregion

}
