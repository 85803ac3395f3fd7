using MelnoZa;
using MelnoZa.Common;
using Velbebex.Common;
using System.ComponentModel;
using System.Drawing;
using System.Windows.Forms;


internal partial class AboutForm
{
	private System.ComponentModel.IContainer components = null;
	private TableLayoutPanel tableLayoutPanel;
	private TextBox textBoxDescription;
	private Button okButton;
	private PictureBox pictureBoxSplash;
	private LinkLabel labelViewLicence;

	/// <summary>
	/// Clean up any resources being used.
	/// </summary>
	protected override void Dispose(bool disposing)
	{
		if(disposing && components != null)
		{
			components.Dispose();
		}
		base.Dispose(disposing);
	}

	#region Windows Form Designer generated code

	private void InitializeComponent()
	{
		var resources = new ComponentResourceManager(typeof(AboutForm));
		tableLayoutPanel = new TableLayoutPanel();
		textBoxDescription = new TextBox();
		okButton = new Button();
		pictureBoxSplash = new PictureBox();
		labelViewLicence = new LinkLabel();
		tableLayoutPanel.SuspendLayout();
		((ISupportInitialize)pictureBoxSplash).BeginInit();
		SuspendLayout();
		//
		// tableLayoutPanel
		//
		resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
		tableLayoutPanel.Controls.Add(textBoxDescription, 0, 1);
		tableLayoutPanel.Controls.Add(okButton, 0, 3);
		tableLayoutPanel.Controls.Add(pictureBoxSplash, 0, 0);
		tableLayoutPanel.Controls.Add(labelViewLicence, 0, 2);
		tableLayoutPanel.Name = "tableLayoutPanel";
		//
		// textBoxDescription
		//
		textBoxDescription.BackColor = SystemColors.Window;
		resources.ApplyResources(textBoxDescription, "textBoxDescription");
		textBoxDescription.Name = "textBoxDescription";
		textBoxDescription.ReadOnly = true;
		textBoxDescription.TabStop = false;
		//
		// okButton
		//
		resources.ApplyResources(okButton, "okButton");
		okButton.BackColor = Color.FromArgb(237, 232, 219);
		okButton.DialogResult = DialogResult.Cancel;
		okButton.Name = "okButton";
		okButton.Text = MelnoZa.Properties.Resources.Caption_Ok;
		okButton.UseVisualStyleBackColor = false;
		//
		// pictureBoxSplash
		//
		resources.ApplyResources(pictureBoxSplash, "pictureBoxSplash");
		pictureBoxSplash.Name = "pictureBoxSplash";
		pictureBoxSplash.TabStop = false;
		//
		// labelViewLicence
		//
		resources.ApplyResources(labelViewLicence, "labelViewLicence");
		labelViewLicence.Name = "labelViewLicence";
		labelViewLicence.TabStop = true;
		labelViewLicence.LinkClicked += new LinkLabelLinkClickedEventHandler(OnLinkLabelClicked);
		//
		// AboutForm
		//
		AcceptButton = okButton;
		resources.ApplyResources(this, "$this");
		AutoScaleMode = AutoScaleMode.Font;
		BackColor = Color.FromArgb(242, 239, 231);
		Controls.Add(tableLayoutPanel);
		FormBorderStyle = FormBorderStyle.FixedDialog;
		MaximizeBox = false;
		MinimizeBox = false;
		Name = "AboutForm";
		ShowIcon = false;
		ShowInTaskbar = false;
		tableLayoutPanel.ResumeLayout(false);
		tableLayoutPanel.PerformLayout();
		((ISupportInitialize)pictureBoxSplash).EndInit();
		ResumeLayout(false);
	}

	#endregion
}
