partial class ChannelSetupControl
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    /// <param name="disposing">true if managed resources should be disposed; otherwise, false.</param>
    protected override void Dispose(bool disposing)
    {
        if (disposing && (components != null))
        {
            components.Dispose();
        }
        base.Dispose(disposing);
    }

    #region Component Designer generated code

    /// <summary> 
    /// Required method for Designer support - do not modify 
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(ChannelSetupControl));
        this._cbxMode = new Velbebex.Common.Controls.ChangeConfirmingComboBox();
        this._lblMode = new System.Windows.Forms.Label();
        this._nudNoOfBoxes = new Velbebex.Common.Controls.ChangeConfirmingNumericUpDown();
        this._nudNoOfBoxesLabel = new System.Windows.Forms.Label();
        this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
        this._nvhBoxContainer = new NoiseVibrationHarshness.Gui.ChannelSetup.NVHBoxContainer();
        ((System.ComponentModel.ISupportInitialize)(this._nudNoOfBoxes)).BeginInit();
        this.tableLayoutPanel1.SuspendLayout();
        this.SuspendLayout();
        // 
        // _cbxMode
        // 
        resources.ApplyResources(this._cbxMode, "_cbxMode");
        this._cbxMode.DropDownStyle = System.Windows.Forms.ComboBoxStyle.DropDownList;
        this._cbxMode.FormattingEnabled = true;
        this._cbxMode.Name = "_cbxMode";
        this._cbxMode.UserIndexChangeConfirmation += new System.EventHandler<Velbebex.Common.Controls.ChangeConfirmingComboCancelEventArgs>(this.Mode_UserIndexChangeConfirmation);
        this._cbxMode.SelectedIndexChanged += new System.EventHandler(this.OnModeChange);
        // 
        // _lblMode
        // 
        resources.ApplyResources(this._lblMode, "_lblMode");
        this._lblMode.Name = "_lblMode";
        // 
        // _nudNoOfBoxes
        // 
        resources.ApplyResources(this._nudNoOfBoxes, "_nudNoOfBoxes");
        this._nudNoOfBoxes.Maximum = new decimal(new int[] {
        4,
        0,
        0,
        0});
        this._nudNoOfBoxes.Minimum = new decimal(new int[] {
        2,
        0,
        0,
        0});
        this._nudNoOfBoxes.Name = "_nudNoOfBoxes";
        this._nudNoOfBoxes.Value = new decimal(new int[] {
        2,
        0,
        0,
        0});
        this._nudNoOfBoxes.UserValueChangeConfirmation += new System.EventHandler<Velbebex.Common.Controls.ChangeConfirmingNumericUpDownCancelEventArgs>(this._nbrNumberOfBoxes_UserValueChangeConfirmation);
        this._nudNoOfBoxes.ValueChanged += new System.EventHandler(this.OnNoOfBoxesChange);
        // 
        // _nudNoOfBoxesLabel
        // 
        resources.ApplyResources(this._nudNoOfBoxesLabel, "_nudNoOfBoxesLabel");
        this._nudNoOfBoxesLabel.Name = "_nudNoOfBoxesLabel";
        // 
        // tableLayoutPanel1
        // 
        resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
        this.tableLayoutPanel1.Controls.Add(this._lblMode, 0, 0);
        this.tableLayoutPanel1.Controls.Add(this._nudNoOfBoxes, 3, 0);
        this.tableLayoutPanel1.Controls.Add(this._nudNoOfBoxesLabel, 2, 0);
        this.tableLayoutPanel1.Controls.Add(this._cbxMode, 1, 0);
        this.tableLayoutPanel1.Name = "tableLayoutPanel1";
        // 
        // _nvhBoxContainer
        // 
        resources.ApplyResources(this._nvhBoxContainer, "_nvhBoxContainer");
        this._nvhBoxContainer.Name = "_nvhBoxContainer";
        // 
        // ChannelSetupControl
        // 
        resources.ApplyResources(this, "$this");
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.Controls.Add(this.tableLayoutPanel1);
        this.Controls.Add(this._nvhBoxContainer);
        this.Name = "ChannelSetupControl";
        ((System.ComponentModel.ISupportInitialize)(this._nudNoOfBoxes)).EndInit();
        this.tableLayoutPanel1.ResumeLayout(false);
        this.tableLayoutPanel1.PerformLayout();
        this.ResumeLayout(false);
        this.PerformLayout();
    }

    #endregion

    private NoiseVibrationHarshness.Gui.ChannelSetup.NVHBoxContainer _nvhBoxContainer;
    private Velbebex.Common.Controls.ChangeConfirmingComboBox _cbxMode;
    private System.Windows.Forms.Label _lblMode;
    private Velbebex.Common.Controls.ChangeConfirmingNumericUpDown _nudNoOfBoxes;
    private System.Windows.Forms.Label _nudNoOfBoxesLabel;
    private System.Windows.Forms.TableLayoutPanel tableLayoutPanel1;
}
