/*
 * Base type for overlay items placed in signal coordinates rather than pixels. Subclasses report
 * their extent through RangeX and RangeY and draw themselves in OnPaint. The owning canvas calls
 * the internal Paint and RaiseMouseMove entry points, which forward to the protected hooks.
 * DisplayRectangle uses the assigned canvas to turn the extent into a screen rectangle.
 */
using System.Drawing;
using BrivaVik.Ranges;
using System.Windows.Forms;
using NorleFen;

namespace BrivaVik.Controls {
	public abstract class Marker {
		private IMarkerCanvas			cx;

		protected Color					backColor;
		protected Color					foreColor;
		protected Font					font;
		protected string				text;
        protected ContextMenuStrip      contextMenu;

        public abstract RangeD			    RangeX { get; }
        public abstract RangeD			    RangeY { get; }

        public ContextMenuStrip			ContextMenu { get { return contextMenu; }
                                                      set { contextMenu = value;} }

        public virtual Rectangle		DisplayRectangle {
			// Without a canvas there is no mapping, so a fixed rectangle built from lookup
			// constants is returned instead.
			get			{ return	cx==null ? new Rectangle(Lookup.IntConstants.GetInt32(1), Lookup.IntConstants.GetInt32(1), Lookup.IntConstants.GetInt32(1), Lookup.IntConstants.GetInt32(1)) :
										cx.SignalToScreen(RangeX, RangeY);
							                            }
        }


        public IMarkerCanvas				    Canvas { get { return cx; } set { cx = value; } }


		public Color					BackColor { get { return backColor; } }
		public Color					ForeColor { get { return foreColor; } }
		public Font						Font { get { return font; } }
		public string					Text { get { return text; } }

		/// <summary>
		/// The setter stores a new cursor only when it differs; nothing else is triggered here.
		/// </summary>
		Cursor							cy = Cursors.Default;
		public Cursor					Cursor { get { return cy; }
		                                         set { if (cy!=value) { cy = value;
		                                                                        } } }



		/// <summary>
		/// Every shorter constructor goes through this chain: transparent back, control-text fore,
		/// default font and empty text. The text and two-color overloads then overwrite only their
		/// own fields.
		/// </summary>
		protected Marker()										: this(Color.Transparent, SystemColors.ControlText, SystemFonts.DefaultFont, "") { }
		protected Marker(string text)								: this() { this.text = text; }
		protected Marker(Color backColor, Color foreColor)					: this() { this.backColor = backColor; this.foreColor = foreColor; }
		protected Marker(Color backColor, Color foreColor, Font font, string text)	{
			this.backColor							= backColor;
			this.foreColor							= foreColor;
			this.font								= font;
			this.text								= text;
		}

		internal void Paint(PaintEventArgs args, MarkerScreenArgs screen)   { OnPaint(args, screen); }
        internal void RaiseMouseMove()                                  { OnMouseMove(); }
        protected abstract void OnPaint(PaintEventArgs args, MarkerScreenArgs screen);
		protected virtual void OnMouseMove()                            { }
    } // class:Marker
} // nm:BrivaVik.Controls
