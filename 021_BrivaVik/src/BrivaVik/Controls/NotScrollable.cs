using System.Windows.Forms;

namespace BrivaVik.Controls
{
	/// <summary>
	/// Summary description for NotScrollable.
	/// </summary>
	public class NotScrollable : IScrollable
	{
		#region Constructor
		/// <summary>
		/// NotScrollabl econstructor
		/// </summary>
		public NotScrollable()
		{
			// A NotScrollable always shows the default cursor; the private setter keeps it fixed.
			Cursor = Cursors.Default;
		}
		#endregion

		#region Implementation of IScrollable interface
		private Cursor cursor;

		/// <summary>
		/// Cursr for mouse to be drawn on the signal view
		/// </summary>
		public Cursor Cursor
		{
			private set { cursor = value; }
			get { return cursor; }
		}
		#endregion
	}
}
