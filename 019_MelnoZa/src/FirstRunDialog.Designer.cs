using System.ComponentModel;
using System.Windows.Forms;
using Velbebex.Common;

partial class FirstRunDialog
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private IContainer components = null;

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

    #region Windows Form Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        ComponentResourceManager resources = new ComponentResourceManager(typeof(FirstRunDialog));
        this.tableLayoutPanel1 = new TableLayoutPanel();
        this.label1 = new Label();
        this.OK = new Button();
        this._usageStatisticsPanel = new Velbebex.UsageStats.UsageStatisticsPanel();
        this.tableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
        this.tableLayoutPanel1.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(247)))), ((int)(((byte)(245)))), ((int)(((byte)(241)))));
        this.tableLayoutPanel1.Controls.Add(this.label1, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this.OK, 0, 2);
        this.tableLayoutPanel1.Controls.Add(this._usageStatisticsPanel, 0, 1);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // label1
        // 
        resources.ApplyResources(this.label1, "label1");
        this.label1.Name = "label1";
        // 
        // OK
        // 
        resources.ApplyResources(this.OK, "OkButton");
        this.OK.Name = "OkButton";
        this.OK.UseVisualStyleBackColor = true;
        this.OK.Click += new System.EventHandler(this.OK_Click);
        // 
        // _usageStatisticsPanel
        // 
        resources.ApplyResources(this._usageStatisticsPanel, "_usageStatisticsPanel");
        this._usageStatisticsPanel.BackColor = System.Drawing.Color.Transparent;
        this._usageStatisticsPanel.Name = "_usageStatisticsPanel";

        // 
        // UsageStatsForm
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = AutoScaleMode.Font;
        this.BackColor = System.Drawing.Color.FromArgb(((int)(((byte)(242)))), ((int)(((byte)(239)))), ((int)(((byte)(231)))));
        this.Controls.Add(this.tableLayoutPanel1);
        this.FormBorderStyle = FormBorderStyle.FixedDialog;
        this.MaximizeBox = false;
        this.MinimizeBox = false;
        this.Name = "UsageStatsForm";
        this.ShowIcon = false;
        this.ShowInTaskbar = false;
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();

    }

    #endregion

    private TableLayoutPanel tableLayoutPanel1;
    private Label label1;
    private Button OK;
    private Velbebex.UsageStats.UsageStatisticsPanel _usageStatisticsPanel;
}
