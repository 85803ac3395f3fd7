using System.ComponentModel;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
	public partial class ChannelInfoForm
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private TableLayoutPanel _channelContainer;

		#region Component Designer generated code

		/// <summary>
		/// Initializes the component and designs the layout
		/// </summary>
		private void InitializeComponent()
		{
			_channelContainer = new TableLayoutPanel();
			SuspendLayout();
			// 
			// _channelContainer
			// 
			_channelContainer.AutoSize = true;
			_channelContainer.AutoSizeMode = AutoSizeMode.GrowAndShrink;
			_channelContainer.ColumnCount = 1;
			_channelContainer.ColumnStyles.Add(new ColumnStyle());
			_channelContainer.Location = new System.Drawing.Point(0, 0);
			_channelContainer.Name = "ChannelContainer";
			_channelContainer.RowCount = 1;
			_channelContainer.RowStyles.Add(new RowStyle());
			_channelContainer.Size = new System.Drawing.Size(0, 0);
			_channelContainer.TabIndex = 0;
			// 
			// ChannelInfoForm
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoScroll = true;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(_channelContainer);
			MaximumSize = new System.Drawing.Size(0, 500);
			Name = "ChannelInfoForm";
			Size = new System.Drawing.Size(3, 3);
			ResumeLayout(false);
			PerformLayout();
		}

		#endregion

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing)
		{
			if (disposing)
			{
				if (components != null)
				{
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}
	}
}
