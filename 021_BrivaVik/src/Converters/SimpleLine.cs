/*
 * Defines a line control whose preferred size and drawing depend on its LineStyle. Fixed sizes
 * only the width, to the truncated thickness plus two pixels plus border and padding, and keeps
 * the current height. Fill sizes only the height in the same way and paints a horizontal line
 * through the vertical middle. Start and End keep the current size in both directions and paint
 * nothing. Setting Style repaints the control, while setting LineColor or Thickness calls change
 * hooks that do nothing here.
 */
using System;
using System.Drawing;
using System.Windows.Forms;

namespace Converters
{

	internal class SimpleLine : SimpleControls.SimpleControl
	{
		#region Protected members
            /// <summary>
            /// Built once in the constructor from ForeColor, with the initial thickness of 1 as its
            /// width.
            /// </summary>
            protected Pen pen;

            public enum LineStyle
            {
                Fixed = 0,
                Fill = 1,
                Start = 2,
                End = 3,
            }

			///<summary>
            /// Holds value for <see cref="Style" />
			///</summary>
            protected LineStyle style = LineStyle.Fixed;

			///<summary>
			/// Holds value for <see cref="LineColor" />
			///</summary>
            protected Color color = Color.FromArgb(255, Color.White);

			///<summary>
			/// Holds value for <see cref="Thickness" />
			///</summary>
			protected float thickness = 1;
		#endregion

		#region Properties
			/// <summary>
			/// Property - Style
			/// </summary>
			/// <value><see cref="LineStyle"/></value>
            public LineStyle Style
			{
				get{return style;}
				set{
					// Equal values are ignored, so assigning the current style triggers no
					// repaint.
					if(style!=value)
					{
                        style = value;
						OnStyleChanged(null);
					}
				}
			}
			
            public Color LineColor
			{
				get{return color;}
				set{
					if(color!=value)
					{
                        color = value;
						OnColorChanged(null);
					}
				}
			}

            public float Thickness
			{
				get{return thickness;}
				set{
					if(thickness!=value)
					{
                        thickness = value;
						OnThicknessChanged(null);
					}
				}
			}
		#endregion

		#region Length Properties
			/// <summary>
			/// override - PrefferedClientWidth
			/// </summary>
            protected override int PreferredClientWidth
			{
				get{
					int width=1;
					switch(style)
					{
                        case LineStyle.Fixed:
							// The cast truncates, so thickness 2.7 with a horizontal border of 2
							// and horizontal padding of 4 gives 2+2+2+4 = 10.
							width = (int)thickness+2;
							break;
                        case LineStyle.Start:
                        case LineStyle.End:
							// These styles return the width the control already has, so layout
							// neither widens nor narrows them.
							return Size.Width;
                        case LineStyle.Fill:
							return Size.Width;
					}
					return width+Border.Horizontal+Padding.Horizontal;
				}
			}

			/// <summary>
			/// override - PrefferedClientHeight
			/// </summary>
            protected override int PreferredClientHeight
			{
				get{
					int height=1;
					switch(style)
					{
                        case LineStyle.Fill:
							// With thickness 1, a vertical border of 0 and vertical padding of 0,
							// the preferred height is 1+2 = 3.
							height=(int)thickness+2;
							break;
                        case LineStyle.Fixed:
                        case LineStyle.Start:
                        case LineStyle.End:
							// These styles keep the control's current height, leaving vertical
							// sizing to whatever set Size.
							return Size.Height;
					}
					return height+Border.Vertical+Padding.Vertical;
				}
			}
		#endregion

		#region Constructors
            /// <summary>
            /// Protected, so only derived classes can create a line; the base constructor runs
            /// before the pen reads ForeColor.
            /// </summary>
            protected SimpleLine():base()
			{
                pen = new Pen(this.ForeColor);
                pen.Width = thickness;
			}
		#endregion

		#region Events
			protected virtual void OnStyleChanged(EventArgs args)
			{
				Invalidate();
			}
			protected virtual void OnColorChanged(EventArgs args)
			{
			}
			protected virtual void OnThicknessChanged(EventArgs args)
			{
			}

		#endregion

		#region Overrides
			/// <summary>
			/// override - OnPaint
			/// </summary>
			protected override void OnPaint(PaintEventArgs args)
			{
				switch(style)
				{
                    case LineStyle.Fill:
						// The middle uses integer division, so a client area at Y 0 with height 11
						// draws the line at y 5, with a new default-width pen in ForeColor.
						args.Graphics.DrawLine(new Pen(ForeColor),ClientRectangle.Left,ClientRectangle.Y+ClientRectangle.Height/2,ClientRectangle.Right,ClientRectangle.Y+ClientRectangle.Height/2);
						break;
                    default:
						break;
				}
			}
		#endregion
	}
}
