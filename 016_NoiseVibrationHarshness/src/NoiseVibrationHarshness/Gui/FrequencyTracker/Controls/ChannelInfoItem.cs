using System.Windows.Forms;
using NoiseVibrationHarshness.DataTypes;
using Velbebex.Common;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
	/// <summary>
	/// Controller to display a single field of information for a selected channel
	/// </summary>
	public partial class ChannelInfoItem : UserControl
	{
		/// <summary>
		/// Constructor for trackable
		/// </summary>
		public ChannelInfoItem()
		{
			InitializeComponent();
		}

		/// <summary>
		/// Update the display ot the recived channel summary info.
		/// </summary>
		internal void SetSummary(ChannelSummary s)
		{
			ChannelInfoChannelLabel.Text = s.ChannelInfo;
			ChannelInfoOrientationLabel.Visible = s.DisplayOrientation;
			ChannelInfoOrientationLabel.Text = s.Orientation;
			ChannelInfoLocationLabel.Text = s.Location;
			// The notes label width is fixed before the text is set so long notes wrap at 600
			// pixels instead of growing the item.
			ChannelInfoNotesLabel.Width = 600;
			ChannelInfoNotesLabel.Text = s.Notes;
		}
	}
}
