using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common;
using Resources = MelnoZa.Properties.Resources;

namespace MelnoZa
{
	partial class DetailsForm
	{
		private IContainer components = null;
		private TableLayoutPanel tableLayoutPanel;
		private Label makeLabel;
		private VehicleMakeComboBox makeComboBox;
		private Label modelLabel;
		private VehicleModelComboBox modelComboBox;
		private Label yearLabel;
		private TextBox yearTextBox;
		private Label idLabel;
		private TextBox idTextBox;
		private Label idSourceLabel;
		private Label notesLabel;
		private TextBox notesTextBox;
		private FlowLayoutPanel buttonPanel;
		private Button okButton;
		private Button cancelButton;

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		protected override void Dispose(bool disposing)
		{
			if (disposing && components != null)
			{
				components.Dispose();
			}
			base.Dispose(disposing);
		}

		#region Windows Form Designer generated code

		private void InitializeComponent()
		{
			var resources = new ComponentResourceManager(typeof(DetailsForm));
			tableLayoutPanel = new TableLayoutPanel();
			makeLabel = new Label();
			makeComboBox = new VehicleMakeComboBox();
			modelLabel = new Label();
			modelComboBox = new VehicleModelComboBox();
			yearLabel = new Label();
			yearTextBox = new TextBox();
			idLabel = new Label();
			idTextBox = new TextBox();
			idSourceLabel = new Label();
			notesLabel = new Label();
			notesTextBox = new TextBox();
			buttonPanel = new FlowLayoutPanel();
			okButton = new Button();
			cancelButton = new Button();
			tableLayoutPanel.SuspendLayout();
			buttonPanel.SuspendLayout();
			SuspendLayout();
			//
			// tableLayoutPanel
			//
			resources.ApplyResources(tableLayoutPanel, "tableLayoutPanel");
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.AutoSize));
			tableLayoutPanel.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100F));
			tableLayoutPanel.Controls.Add(makeLabel, 0, 0);
			tableLayoutPanel.Controls.Add(makeComboBox, 1, 0);
			tableLayoutPanel.Controls.Add(modelLabel, 0, 1);
			tableLayoutPanel.Controls.Add(modelComboBox, 1, 1);
			tableLayoutPanel.Controls.Add(yearLabel, 0, 2);
			tableLayoutPanel.Controls.Add(yearTextBox, 1, 2);
			tableLayoutPanel.Controls.Add(idLabel, 0, 3);
			tableLayoutPanel.Controls.Add(idTextBox, 1, 3);
			tableLayoutPanel.Controls.Add(idSourceLabel, 1, 4);
			tableLayoutPanel.Controls.Add(notesLabel, 0, 5);
			tableLayoutPanel.Controls.Add(notesTextBox, 1, 5);
			tableLayoutPanel.Controls.Add(buttonPanel, 1, 6);
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.Percent, 100F));
			tableLayoutPanel.RowStyles.Add(new RowStyle(SizeType.AutoSize));
			tableLayoutPanel.Name = "tableLayoutPanel";
			//
			// makeLabel
			//
			resources.ApplyResources(makeLabel, "makeLabel");
			makeLabel.Name = "makeLabel";
			makeLabel.Text = Resources.Caption_Make;
			//
			// makeComboBox
			//
			resources.ApplyResources(makeComboBox, "makeComboBox");
			makeComboBox.Name = "makeComboBox";
			//
			// modelLabel
			//
			resources.ApplyResources(modelLabel, "modelLabel");
			modelLabel.Name = "modelLabel";
			modelLabel.Text = Resources.Caption_Model;
			//
			// modelComboBox
			//
			resources.ApplyResources(modelComboBox, "modelComboBox");
			modelComboBox.Name = "modelComboBox";
			//
			// yearLabel
			//
			resources.ApplyResources(yearLabel, "yearLabel");
			yearLabel.Name = "yearLabel";
			yearLabel.Text = Resources.Caption_Year;
			//
			// yearTextBox
			//
			resources.ApplyResources(yearTextBox, "yearTextBox");
			yearTextBox.Name = "yearTextBox";
			//
			// idLabel
			//
			resources.ApplyResources(idLabel, "idLabel");
			idLabel.Name = "idLabel";
			idLabel.Text = Resources.Caption_ID;
			//
			// idTextBox
			//
			resources.ApplyResources(idTextBox, "idTextBox");
			idTextBox.Name = "idTextBox";
			idTextBox.TextChanged += IdTextBox_TextChanged;
			//
			// idSourceLabel
			//
			resources.ApplyResources(idSourceLabel, "idSourceLabel");
			idSourceLabel.Name = "idSourceLabel";
			//
			// notesLabel
			//
			resources.ApplyResources(notesLabel, "notesLabel");
			notesLabel.Name = "notesLabel";
			notesLabel.Text = Resources.Caption_Notes;
			//
			// notesTextBox
			//
			resources.ApplyResources(notesTextBox, "notesTextBox");
			notesTextBox.Name = "notesTextBox";
			//
			// buttonPanel
			//
			resources.ApplyResources(buttonPanel, "buttonPanel");
			buttonPanel.Controls.Add(cancelButton);
			buttonPanel.Controls.Add(okButton);
			buttonPanel.Name = "buttonPanel";
			//
			// okButton
			//
			resources.ApplyResources(okButton, "okButton");
			okButton.Name = "okButton";
			okButton.Text = Resources.Caption_Ok;
			okButton.Click += OkButton_Click;
			//
			// cancelButton
			//
			resources.ApplyResources(cancelButton, "cancelButton");
			cancelButton.DialogResult = DialogResult.Cancel;
			cancelButton.Name = "cancelButton";
			cancelButton.Text = Resources.Caption_Cancel;
			//
			// DetailsForm
			//
			AcceptButton = okButton;
			CancelButton = cancelButton;
			resources.ApplyResources(this, "$this");
			AutoScaleMode = AutoScaleMode.Font;
			Controls.Add(tableLayoutPanel);
			FormBorderStyle = FormBorderStyle.FixedDialog;
			MaximizeBox = false;
			MinimizeBox = false;
			Name = "DetailsForm";
			ShowIcon = false;
			ShowInTaskbar = false;
			Text = Resources.Caption_Details;
			buttonPanel.ResumeLayout(false);
			buttonPanel.PerformLayout();
			tableLayoutPanel.ResumeLayout(false);
			tableLayoutPanel.PerformLayout();
			ResumeLayout(false);
		}

		#endregion
	}
}
