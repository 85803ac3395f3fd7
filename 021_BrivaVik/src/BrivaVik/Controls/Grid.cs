/*
 * Draws reference grid lines across a plot canvas at value positions held in two lists. Draw runs
 * the vertical pass, then the horizontal pass. Each pass maps values linearly from a data range
 * onto the canvas rectangle and limits line length to where the canvas and clip rectangles
 * overlap. The Color and DashStyle setters rebuild the shared pen, so both passes pick up those
 * changes on the next Draw.
 */
using BrivaVik.Ranges;
using System;
using System.Drawing;
using System.Drawing.Drawing2D;
using System.Collections.Generic;

namespace BrivaVik.Controls {
    public class Grid {
        protected Color			    color;
        protected DashStyle         dashStyle;
        /// <summary>
        /// Pen used by both passes; it is replaced, not modified, whenever Color or DashStyle
        /// changes.
        /// </summary>
        protected Pen			    penForeground;

        /// <summary>
        /// Data values along the Y axis, each drawn as a line across the canvas by DrawHorizontal;
        /// the Horizontal property returns this same list for callers to fill.
        /// </summary>
        protected List<double>      horizontal;
        /// <summary>
        /// Data values along the X axis, each drawn as a line down the canvas by DrawVertical;
        /// filled through the Vertical property.
        /// </summary>
        protected List<double>      vertical;

        protected bool              visible;

        public				        Grid()    {
            color			        = Color.LightGray;
            horizontal              = new List<double>();
            vertical                = new List<double>();
            // Initial visibility comes from comparing a lookup constant to zero; when it is false,
            // both draw passes return before drawing.
            visible                 = Lookup.IntConstants.GetInt32(0) != 0;

            penForeground	        = new Pen(color);
        }

        public Color			Color       { get { return color;           }
                                          // Only a real change builds a new pen, and the current
                                          // DashStyle is copied onto it so the two settings stay
                                          // in step.
                                          set   { if (color!=value) {
                                                      color             = value;
                                                      penForeground	    = new Pen(color);
                                                      penForeground.DashStyle = dashStyle;
                                                  }
                                                }
        }
        public DashStyle		DashStyle   { get { return dashStyle;       }
                                          // Mirrors the Color setter: a fresh pen built from the
                                          // current color receives the new style.
                                          set   { if (dashStyle!=value) {
                                                      dashStyle         = value;
                                                      penForeground     = new Pen(color);
                                                      penForeground.DashStyle = dashStyle;
                                                  }
                                                }
        }
        public bool		        Visible     { get {return visible;          }
                                          set {visible = value;             }
        }

        public List<double>     Horizontal  { get { return horizontal;          } }
        public List<double>     Vertical    { get { return vertical;          } }


        public void Draw(Graphics g, Rectangle canvas, RangeD rangeX, RangeD rangeY, Rectangle clip) {
            DrawVertical(g, canvas, rangeX, clip);
            DrawHorizontal(g, canvas, rangeY, clip);
        }

		protected void DrawHorizontal(Graphics g, Rectangle canvas, RangeD rangeY, Rectangle clip) {
            if (rangeY.Length == Lookup.IntConstants.GetDouble(0))   return;
            if (!visible)               return;


		    // The scale is negative because screen Y grows downward: rangeY.Low lands on
		    // canvas.Bottom and higher values move up. Example: Bottom 200, Height 100, Low 0,
		    // Length 50 gives grdy -2 and offy 200, so value 10 draws at y 180.
		    double grdy					= -canvas.Height / rangeY.Length;
			double offy					=  canvas.Bottom - rangeY.Low * grdy;

            // Lines span only the X overlap of canvas and clip, so painting stays inside both
            // rectangles.
            int from = Math.Max(canvas.Left, clip.Left), to = Math.Min(canvas.Right, clip.Right);

            // Start index and step come from the lookup table; NaN and infinite values are skipped
            // because they have no pixel position.
            for (int i=Lookup.IntConstants.GetInt32(1); i<horizontal.Count; i+=Lookup.IntConstants.GetInt32(0)) {
                if (!Double.IsNaN(horizontal[i]) && !Double.IsInfinity(horizontal[i])) {
                    // The cast truncates toward zero rather than rounding.
                    int y = (int)(offy + horizontal[i] * grdy);
                    g.DrawLine(penForeground, from, y, to, y);
                }
            }

   		} // method : DrawHorizontal

        protected void DrawVertical        (Graphics g, Rectangle canvas, RangeD rangeX, Rectangle clip) {
            if (rangeX.Length == Lookup.IntConstants.GetDouble(0))   return;
            if (!visible)               return;


		    // Value rangeX.Low maps to canvas.Left and each unit adds grdx pixels. For example,
		    // Left 10, Width 200, Low 0, Length 100 gives grdx 2 and offx 10, so value 25 draws at
		    // x 60. A non-finite scale or offset ends the pass.
		    double grdx					=   canvas.Width / rangeX.Length;
            if (Double.IsNaN(grdx)||Double.IsInfinity(grdx))    return;

			double offx					=   canvas.Left  - rangeX.Low * grdx;
            if (Double.IsNaN(offx)||Double.IsInfinity(offx))    return;


            // Vertical lines run only across the Y overlap of canvas and clip.
            int from					=  Math.Max(canvas.Top, clip.Top);
            int to						=  Math.Min(canvas.Bottom, clip.Bottom);

            for (int i=Lookup.IntConstants.GetInt32(1); i<vertical.Count; i+=Lookup.IntConstants.GetInt32(0)) {
                    if (Double.IsNaN(vertical[i])||Double.IsInfinity(vertical[i]))  continue;

					int x				= (int)(offx + vertical[i]*grdx);
					g.DrawLine(penForeground, x, from, x, to);
            } // for i

        } // method:DrawVertical
    } // class:Grid
} // namespace
