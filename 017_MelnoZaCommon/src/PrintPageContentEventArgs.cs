/*
 * Extends PrintPageEventArgs with a ContentBounds rectangle for drawing page content; it equals
 * the wrapped arguments' margin bounds unless a rectangle is passed in.
 */
using System.Drawing;
using System.Drawing.Printing;

namespace MelnoZa.Common {
	public class PrintPageContentEventArgs : PrintPageEventArgs {
		private readonly Rectangle contentBounds;

		public PrintPageContentEventArgs(PrintPageEventArgs args) : base(args.Graphics, args.MarginBounds, args.PageBounds, args.PageSettings) {
			this.contentBounds = args.MarginBounds;
		}

		/// <summary>
		/// The chained constructor first sets contentBounds to the margins, then this body replaces
		/// it.
		/// </summary>
		public PrintPageContentEventArgs(PrintPageEventArgs args, Rectangle contentBounds) : this(args) {
			this.contentBounds = contentBounds;
		}

		public Rectangle ContentBounds { get { return this.contentBounds; } }
	}
}
