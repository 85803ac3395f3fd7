using System.Drawing;
using System.Windows.Forms;
using QuavoRix;
using Velbebex.Common.Drawing;
using BrivaVik;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
	/// <summary>
	/// Small form displayed when a channel info controller is clicked
	/// </summary>
	public partial class ChannelInfoForm : UserControl, IPrintable
	{
		#region Private Instance Parameters

		private readonly InterfaceManager _interfaceManager;

		private int _page;

		private int _printHeight;

		#endregion

		#region Public Instance Properties

		/// <summary>
		/// The Page number to print this form on
		/// </summary>
		public int Page
		{
			get { return _page; }
			set { _page = value; }
		}

		/// <summary>
		/// The Print Height
		/// </summary>
		public int PrintHeight
		{
			get { return _printHeight; }
			set { _printHeight = value; }
		}

		/// <summary>
		/// Number of channels contained in the summary info.
		/// </summary>
		public int ChannelCount
		{
			get { return _interfaceManager.ChannelCount; }
		}

		#endregion //Public Instance Properties

		/// <summary>
		/// Constructor
		/// </summary>
		internal ChannelInfoForm(InterfaceManager interfaceManager)
		{
			_interfaceManager = interfaceManager;
			InitializeComponent();
			// The scrollbar is switched off while AutoScroll is false so it stays hidden once
			// AutoScroll is turned back on; only vertical scrolling remains.
			AutoScroll = false;
			HorizontalScroll.Enabled = false;
			HorizontalScroll.Visible = false;
			HorizontalScroll.Maximum = 0;
			AutoScroll = true;
		}

		/// <summary>
		/// Create the print information
		/// </summary>
		public void Print(Graphics g, Rectangle area)
		{
			var f = Fonts.StandardFont(8);
			const int h = 16;
			int x = area.X;
			int y = area.Y;
			// With two or more channels the page is split into two columns of half width each; a
			// single channel uses the full width.
			int w = _interfaceManager.ChannelCount > 1 ? area.Width / 2 : area.Width;
			// Notes height: with more than two channels each of the two rows gets half the area
			// less three title lines of 32 each and a margin, e.g. height 1000 gives (1000 - 96 -
			// 16) / 2 = 444.
			int height = _interfaceManager.ChannelCount > 2 ? ((area.Height - (3 * (2 * h)) - 16) / 2) : (area.Height - (3 * h) - 10);
			for (int i = 0; i < _interfaceManager.ChannelCount; i++)
			{
				// Get the details
				var cs = _interfaceManager.GetChannelSummary(i);

				// Write Channel info
				g.DrawString(cs.ChannelInfo, f, Brushes.Black, x, y);

				// Write orientation info (if displayed)
				if (cs.DisplayOrientation)
				{
					g.DrawString(cs.Orientation, f, Brushes.Black, x, y + h);
				}

				// Write Location
				g.DrawString(cs.Location, f, Brushes.Black, x, y + (2 * h));

				// Write Long form notes
				var notesRect = new Rectangle(x, y + (3 * h), w, height);
				g.DrawString(cs.Notes, f, Brushes.Black, notesRect);

				// Set position for next Channel depending on if two columns or one is printed
				if (i % 2 == 0)
				{
					// currently in left column, move to right for next channel
					x += w;
				}
				else
				{
					// currently in right column, move down a line and to left column for next channel
					x -= w;
					// Each row advances by half the area height less 5, so channels beyond the
					// fourth are drawn below the area.
					y += (area.Height / 2) - 5;
				}
			}
		}

		/// <summary>
		/// Updates the controls in this form to display the current channel information.
		/// </summary>
		internal void UpdateChannelItems()
		{
			TableLayoutControlCollection c = _channelContainer.Controls;

			// Items are added or removed until the container holds exactly one per channel; zero
			// channels empties it.
			int channelsRequired = (_interfaceManager.ChannelCount);
			// add channel summaries as needed
			while (c.Count < channelsRequired)
				c.Add(new ChannelInfoItem(), 0, c.Count);

			// remove channel summaries if not needed
			while (c.Count > channelsRequired)
				c.RemoveAndDisposeAt(c.LastIndex());

			for (int i = 0; i < channelsRequired; i++)
			{
				var ci = c[i] as ChannelInfoItem;
				// Controls that are not channel items are skipped rather than failing the cast.
				if (ci == null) continue;

				var ch = _interfaceManager.GetChannelSummary(i);
				ci.SetSummary(ch);
			}

			// Copying the container size stops the auto-sized form shrinking.
			Size = _channelContainer.Size;	// stop form shrinking
		}
	}
}
