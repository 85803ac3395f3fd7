using System.ComponentModel;
using System.Windows.Forms;

namespace NoiseVibrationHarshness.Gui.FrequencyTracker.Controls
{
	public partial class ChannelInfoItem
	{
		/// <summary>
		/// Required designer variable.
		/// </summary>
		private IContainer components = null;

		private Label ChannelInfoChannelLabel;
		private Label ChannelInfoOrientationLabel;
		private Label ChannelInfoLocationLabel;
		private Label ChannelInfoNotesLabel;
		private Label labelExtraAtBottom;

		#region Component Designer generated code

		/// <summary>
		/// Initializes the component and designs the layout
		/// </summary>
		private void InitializeComponent()
		{
			ChannelInfoChannelLabel = new Label();
			ChannelInfoOrientationLabel = new Label();
			ChannelInfoLocationLabel = new Label();
			ChannelInfoNotesLabel = new Label();
			labelExtraAtBottom = new Label();
			SuspendLayout();
			// 
			// ChannelInfoChannelLabel
			// 
			ChannelInfoChannelLabel.AutoSize = true;
			ChannelInfoChannelLabel.Location = new System.Drawing.Point(19, 13);
			ChannelInfoChannelLabel.Margin = new Padding(7, 0, 7, 0);
			ChannelInfoChannelLabel.Name = "ChannelInfoChannelLabel";
			ChannelInfoChannelLabel.Size = new System.Drawing.Size(162, 29);
			ChannelInfoChannelLabel.TabIndex = 0;
			ChannelInfoChannelLabel.Text = "ChannelLabel";
			// 
			// ChannelInfoOrientationLabel
			// 
			ChannelInfoOrientationLabel.AutoSize = true;
			ChannelInfoOrientationLabel.Location = new System.Drawing.Point(19, 58);
			ChannelInfoOrientationLabel.Margin = new Padding(7, 0, 7, 0);
			ChannelInfoOrientationLabel.Name = "ChannelInfoOrientationLabel";
			ChannelInfoOrientationLabel.Size = new System.Drawing.Size(131, 29);
			ChannelInfoOrientationLabel.TabIndex = 1;
			ChannelInfoOrientationLabel.Text = "Orientation";
			// 
			// ChannelInfoLocationLabel
			// 
			ChannelInfoLocationLabel.AutoSize = true;
			ChannelInfoLocationLabel.Location = new System.Drawing.Point(19, 103);
			ChannelInfoLocationLabel.Margin = new Padding(7, 0, 7, 0);
			ChannelInfoLocationLabel.Name = "ChannelInfoLocationLabel";
			ChannelInfoLocationLabel.Size = new System.Drawing.Size(104, 29);
			ChannelInfoLocationLabel.TabIndex = 2;
			ChannelInfoLocationLabel.Text = "Location";
			// 
			// ChannelInfoNotesLabel
			// 
			ChannelInfoNotesLabel.AutoSize = true;
			ChannelInfoNotesLabel.Location = new System.Drawing.Point(19, 147);
			ChannelInfoNotesLabel.Margin = new Padding(7, 0, 7, 0);
			ChannelInfoNotesLabel.MaximumSize = new System.Drawing.Size(1400, 0);
			ChannelInfoNotesLabel.Name = "ChannelInfoNotesLabel";
			ChannelInfoNotesLabel.Size = new System.Drawing.Size(77, 29);
			ChannelInfoNotesLabel.TabIndex = 3;
			ChannelInfoNotesLabel.Text = "Notes";
			// 
			// labelExtraAtBottom
			// 
			labelExtraAtBottom.AutoSize = true;
			labelExtraAtBottom.Location = new System.Drawing.Point(19, 192);
			labelExtraAtBottom.Margin = new Padding(7, 0, 7, 0);
			labelExtraAtBottom.Name = "labelExtraAtBottom";
			labelExtraAtBottom.Size = new System.Drawing.Size(0, 29);
			labelExtraAtBottom.TabIndex = 4;
			// 
			// ChannelInfoItem
			// 
			AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
			AutoScaleMode = AutoScaleMode.Font;
			AutoSize = true;
			AutoSizeMode = AutoSizeMode.GrowAndShrink;
			Controls.Add(labelExtraAtBottom);
			Controls.Add(ChannelInfoNotesLabel);
			Controls.Add(ChannelInfoLocationLabel);
			Controls.Add(ChannelInfoOrientationLabel);
			Controls.Add(ChannelInfoChannelLabel);
			Margin = new Padding(7, 7, 7, 7);
			Name = "ChannelInfoItem";
			Padding = new Padding(7, 7, 7, 7);
			Size = new System.Drawing.Size(195, 228);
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
