/*
 * Builds a fixed-size dialog from an array of Option objects, where each option supplies an
 * optional label and a control placed in a two-column table above a row of OK and Cancel buttons.
 * The public constructor first runs the private one (designer setup, icon, reshaping of the outer
 * table). It then calls InitializeContainer to reset the inner table and the row flag, and
 * CreateTable to add one row per option. Finally it sizes the client area to the outer table's
 * preferred size. OnShown repeats that sizing when the form is displayed.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.Options;
using Velbebex.Common;
using MelnoZa.Common.Properties;
using System.Drawing;
using BrivaVik.Units;

namespace MelnoZa.Common {
	public class OptionsForm: Form {
		/// <summary>
		/// Indexed by table row; an entry stays null when the option is null or its CreateLabel
		/// returned null.
		/// </summary>
		private Label[] labels;
		private List<Option> options;
		private IContainer components;
		private Button buttonCancel;
		private Button buttonOK;
		private TableLayoutPanel tableLayoutMain;
		private FlowLayoutPanel buttonLayout;
		private TableLayoutPanel Table;

		/// <summary>
		/// A null array throws ArgumentNullException, but null elements are accepted and leave an
		/// empty row.
		/// </summary>
		public OptionsForm(string title, Option[] item):this() {
			if (item == null) {
				throw new ArgumentNullException("item");
			}

			Text = title;
			Options = new List<Option>();
			Options.AddRange(item);

			InitializeContainer();
			CreateTable(item);

			// Example: preferred size 300x200 and padding 10 on each side give a client area of
			// 320x220, and the outer table is then set back to 300x200 inside the padding.
			var suggestedSize = tableLayoutMain.PreferredSize;
			ClientSize = new Size(suggestedSize.Width + Padding.Horizontal, suggestedSize.Height + Padding.Vertical);
			tableLayoutMain.Size = new Size(ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
		}

		/// <summary>
		/// True while row 0 of Table is still unused; InitializeContainer sets it and GetNextRow
		/// clears it.
		/// </summary>
		private bool firstLabelInserted = true;

		private OptionsForm() {
			InitializeComponent();
			Icon = AppResources.GetIcon("MainFormIcon");
			InitializeExtraComponent();
		}

		public List<Option> Options {
			get { return options; }
			private set { options = value; }
		}

		/// <summary>
		/// Recomputes the client size so it matches the outer table's preferred size at display
		/// time.
		/// </summary>
		protected override void OnShown(EventArgs e) {
			var suggestedSize = tableLayoutMain.PreferredSize;
			ClientSize = new Size(suggestedSize.Width + Padding.Horizontal, suggestedSize.Height + Padding.Vertical);
			tableLayoutMain.Size = new Size(ClientSize.Width - Padding.Horizontal, ClientSize.Height - Padding.Vertical);
			
			base.OnShown(e);
		}

		/// <summary>
		/// Rebuilds the outer table as one column with two auto rows: options on top and buttons
		/// below. Right-to-left flow puts Cancel, added first, at the far right with OK to its
		/// left. GrowOnly autosizing keeps each button at least 68x24 while letting it widen for a
		/// longer caption.
		/// </summary>
		private void InitializeExtraComponent() {
			try {
				SuspendLayout();
				tableLayoutMain.Controls.Clear();
				tableLayoutMain.ColumnStyles.Clear();
				tableLayoutMain.RowStyles.Clear();

				tableLayoutMain.ColumnCount = 1;
				tableLayoutMain.ColumnStyles.Add(new ColumnStyle());

				tableLayoutMain.RowCount = 2;
				tableLayoutMain.RowStyles.Add(new RowStyle());
				tableLayoutMain.RowStyles.Add(new RowStyle());

				tableLayoutMain.Controls.Add(Table, 0, 0);
				tableLayoutMain.Controls.Add(buttonLayout, 0, 1);

				buttonLayout.Controls.Clear();
				buttonLayout.FlowDirection = FlowDirection.RightToLeft;
				buttonLayout.Padding = new Padding(0, 5, 0, 0);

				buttonLayout.Controls.Add(buttonCancel);
				buttonLayout.Controls.Add(buttonOK);
				buttonOK.Size = new Size(68, 24);
				buttonOK.AutoSizeMode = AutoSizeMode.GrowOnly;
				buttonOK.AutoSize = true;

				buttonCancel.Size = new Size(68, 24);
				buttonCancel.AutoSizeMode = AutoSizeMode.GrowOnly;
				buttonCancel.AutoSize = true;

			} finally {
				ResumeLayout();
			}
		}

		private void CreateTable(Option[] options) {
			try {
				SuspendLayout();

				Options = new List<Option>();
				Options.AddRange(options);

				labels = new Label[Options.Count];

				// GetNextRow runs once per element, null ones included, so row always equals i.
				for (int i = 0; i < Options.Count; i++) {
					int row = GetNextRow();
					if (Options[i] != null) {
						labels[row] = Options[i].CreateLabel();
						// With a label, the label goes in column 0 and the control in column 1;
						// without one, the control spans both columns.
						if (labels[row] != null) {
							Table.Controls.Add(labels[row], 0, row);
							Table.Controls.Add(Options[row].CreateControl(), 1, row);
						} else {
							var ctrl = Options[row].CreateControl();
							Table.Controls.Add(ctrl, 0, row);
							Table.SetColumnSpan(ctrl, 2);
						}
						Options[row].UpdateControl();
					}
				}

				// A final percent-styled row is appended after every option row, so the option
				// rows keep their auto height.
				Table.RowCount++;

				Table.RowStyles.Add(new RowStyle(SizeType.Percent));
			} finally {
				// Layout is held until all rows exist, then performed once.
				ResumeLayout(false);
				PerformLayout();
			}
		}

		/// <summary>
		/// Must run before CreateTable: gives an auto-width label column and a control column
		/// taking 100% of the remaining width, plus one auto row that the first GetNextRow call
		/// reuses.
		/// </summary>
		private void InitializeContainer() {
			try {
				SuspendLayout();
				Table.Controls.Clear();
				Table.ColumnStyles.Clear();
				Table.RowStyles.Clear();
				Table.ColumnCount = 2;
				Table.ColumnStyles.Add(new ColumnStyle());
				Table.ColumnStyles.Add(new ColumnStyle(SizeType.Percent, 100));
				Table.RowCount = 1;
				Table.RowStyles.Add(new RowStyle());
			} finally {
				ResumeLayout(false);
				PerformLayout();
				firstLabelInserted = true;
			}
		}

		/// <summary>
		/// After InitializeContainer, RowCount is 1: the first call returns 0 without adding a row,
		/// and the second raises RowCount to 2 and returns 1.
		/// </summary>
		private int GetNextRow() {
			if (firstLabelInserted) {
				firstLabelInserted = false;
				return 0;
			}

			Table.RowCount++;
			Table.RowStyles.Add(new RowStyle());
			return Table.RowCount - 1;
		}

		/// <summary>
		/// Cancel needs no handler because its DialogResult property is set to Cancel in
		/// InitializeComponent.
		/// </summary>
		private void buttonOK_Click(object sender, EventArgs e) {
			DialogResult = DialogResult.OK;
			Close();
		}

		/// <summary>
		/// Clean up any resources being used.
		/// </summary>
		/// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
		protected override void Dispose(bool disposing) {
			if (disposing) {
				if (components != null) {
					components.Dispose();
				}
			}
			base.Dispose(disposing);
		}

		/// <summary>
		/// ApplyResources loads localized layout values; the button captions are then set from
		/// Resources afterwards, so those captions take precedence.
		/// </summary>
		private void InitializeComponent() {
			System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(OptionsForm));
			this.buttonCancel = new Button();
			this.buttonOK = new Button();
			this.tableLayoutMain = new TableLayoutPanel();
			this.buttonLayout = new FlowLayoutPanel();
			this.Table = new TableLayoutPanel();
			this.tableLayoutMain.SuspendLayout();
			this.buttonLayout.SuspendLayout();
			this.SuspendLayout();
			// 
			// buttonCancel
			// 
			this.buttonCancel.DialogResult = DialogResult.Cancel;
			resources.ApplyResources(this.buttonCancel, "buttonCancel");
			this.buttonCancel.Name = "buttonCancel";
			this.buttonCancel.Text = MelnoZa.Common.Properties.Resources.Caption_Cancel;
			this.buttonCancel.UseVisualStyleBackColor = true;
			// 
			// buttonOK
			// 
			resources.ApplyResources(this.buttonOK, "buttonOK");
			this.buttonOK.Name = "buttonOK";
			this.buttonOK.Text = MelnoZa.Common.Properties.Resources.Caption_Ok;
			this.buttonOK.UseVisualStyleBackColor = true;
			this.buttonOK.Click += new EventHandler(this.buttonOK_Click);
			// 
			// tableLayoutMain
			// 
			resources.ApplyResources(this.tableLayoutMain, "tableLayoutMain");
			this.tableLayoutMain.Controls.Add(this.buttonLayout, 0, 1);
			this.tableLayoutMain.Controls.Add(this.Table, 0, 0);
			this.tableLayoutMain.Name = "tableLayoutMain";
			// 
			// buttonLayout
			// 
			resources.ApplyResources(this.buttonLayout, "buttonLayout");
			this.buttonLayout.BackColor = System.Drawing.SystemColors.Control;
			this.buttonLayout.Controls.Add(this.buttonCancel);
			this.buttonLayout.Controls.Add(this.buttonOK);
			this.buttonLayout.Name = "buttonLayout";
			// 
			// Table
			// 
			resources.ApplyResources(this.Table, "Table");
			this.Table.Name = "Table";
			// 
			// OptionsForm
			// 
			resources.ApplyResources(this, "$this");
			this.AutoScaleMode = AutoScaleMode.Font;
			this.Controls.Add(this.tableLayoutMain);
			this.FormBorderStyle = FormBorderStyle.FixedDialog;
			this.MaximizeBox = false;
			this.MinimizeBox = false;
			this.Name = "OptionsForm";
			this.tableLayoutMain.ResumeLayout(false);
			this.tableLayoutMain.PerformLayout();
			this.buttonLayout.ResumeLayout(false);
			this.ResumeLayout(false);
		}
	}
}
