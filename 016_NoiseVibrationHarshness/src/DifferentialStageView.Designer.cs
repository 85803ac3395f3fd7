using System.ComponentModel;
using System.Windows.Forms;

internal partial class DifferentialStageView
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

	#region Windows Form Designer generated code
	private TableLayoutPanel _diffRatioTable;
	private NumericUpDown _rearDiffRatio;
	private Label lblRearDiffRatio;
	private Label label2;
	private Label lblPromptNext;
	private NumericUpDown _finalDriveRatio1to4;
	private Label lblFinalDriveRatio;
	private Label lbl1sto4th;
	private NumericUpDown _finalDriveRatio5to6;
	private Label lbl5thto6th;
	private NumericUpDown _transferRatio;
	private Label lblTransferRatio;
	private BindingSource bindingSource1;

	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(DifferentialStageView));
        this._diffRatioTable = new System.Windows.Forms.TableLayoutPanel();
        this._finalDriveRatio1to4 = new System.Windows.Forms.NumericUpDown();
        this.lblFinalDriveRatio = new System.Windows.Forms.Label();
        this._rearDiffRatio = new System.Windows.Forms.NumericUpDown();
        this.lblRearDiffRatio = new System.Windows.Forms.Label();
        this.lbl1sto4th = new System.Windows.Forms.Label();
        this._finalDriveRatio5to6 = new System.Windows.Forms.NumericUpDown();
        this.lbl5thto6th = new System.Windows.Forms.Label();
        this._transferRatio = new System.Windows.Forms.NumericUpDown();
        this.lblTransferRatio = new System.Windows.Forms.Label();
        this.label2 = new System.Windows.Forms.Label();
        this.lblPromptNext = new System.Windows.Forms.Label();
        this.bindingSource1 = new System.Windows.Forms.BindingSource(this.components);
        this._diffRatioTable.SuspendLayout();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatio1to4)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._rearDiffRatio)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatio5to6)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this._transferRatio)).BeginInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).BeginInit();
        this.SuspendLayout();
        resources.ApplyResources(this.Description, "Description");
        resources.ApplyResources(this._diffRatioTable, "_diffRatioTable");
        this._diffRatioTable.BackColor = System.Drawing.Color.Transparent;
        this._diffRatioTable.Controls.Add(this._finalDriveRatio1to4, 1, 2);
        this._diffRatioTable.Controls.Add(this.lblFinalDriveRatio, 0, 2);
        this._diffRatioTable.Controls.Add(this._rearDiffRatio, 1, 0);
        this._diffRatioTable.Controls.Add(this.lblRearDiffRatio, 0, 0);
        this._diffRatioTable.Controls.Add(this.lbl1sto4th, 2, 2);
        this._diffRatioTable.Controls.Add(this._finalDriveRatio5to6, 1, 3);
        this._diffRatioTable.Controls.Add(this.lbl5thto6th, 2, 3);
        this._diffRatioTable.Controls.Add(this._transferRatio, 1, 1);
        this._diffRatioTable.Controls.Add(this.lblTransferRatio, 0, 1);
        this._diffRatioTable.Name = "_diffRatioTable";
        // 
        // _finalDriveRatio1to4
        // 
        resources.ApplyResources(this._finalDriveRatio1to4, "_finalDriveRatio1to4");
        this._finalDriveRatio1to4.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "FinalDriveRatio1To4", true));
        this._finalDriveRatio1to4.DecimalPlaces = 2;
        this._finalDriveRatio1to4.Name = "_finalDriveRatio1to4";
        // 
        // lblFinalDriveRatio
        // 
        resources.ApplyResources(this.lblFinalDriveRatio, "lblFinalDriveRatio");
        this.lblFinalDriveRatio.BackColor = System.Drawing.Color.Transparent;
        this.lblFinalDriveRatio.Name = "lblFinalDriveRatio";
        // 
        // _rearDiffRatio
        // 
        resources.ApplyResources(this._rearDiffRatio, "_rearDiffRatio");
        this._rearDiffRatio.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "DifferentialRatio", true));
        this._rearDiffRatio.DecimalPlaces = 2;
        this._rearDiffRatio.Name = "_rearDiffRatio";
        // 
        // lblRearDiffRatio
        // 
        resources.ApplyResources(this.lblRearDiffRatio, "lblRearDiffRatio");
        this.lblRearDiffRatio.BackColor = System.Drawing.Color.Transparent;
        this.lblRearDiffRatio.Name = "lblRearDiffRatio";
        // 
        // lbl1sto4th
        // 
        resources.ApplyResources(this.lbl1sto4th, "lbl1sto4th");
        this.lbl1sto4th.Name = "lbl1sto4th";
        // 
        // _finalDriveRatio5to6
        // 
        resources.ApplyResources(this._finalDriveRatio5to6, "_finalDriveRatio5to6");
        this._finalDriveRatio5to6.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "FinalDriveRatio5To6", true));
        this._finalDriveRatio5to6.DecimalPlaces = 2;
        this._finalDriveRatio5to6.Name = "_finalDriveRatio5to6";
        // 
        // lbl5thto6th
        // 
        resources.ApplyResources(this.lbl5thto6th, "lbl5thto6th");
        this.lbl5thto6th.Name = "lbl5thto6th";
        // 
        // _transferRatio
        // 
        resources.ApplyResources(this._transferRatio, "_transferRatio");
        this._transferRatio.DataBindings.Add(new System.Windows.Forms.Binding("Value", this.bindingSource1, "TransferRatio", true));
        this._transferRatio.DecimalPlaces = 2;
        this._transferRatio.Name = "_transferRatio";
        // 
        // lblTransferRatio
        // 
        resources.ApplyResources(this.lblTransferRatio, "lblTransferRatio");
        this.lblTransferRatio.Name = "lblTransferRatio";
        // 
        // label2
        // 
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        // 
        // lblPromptNext
        // 
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        // 
        // bindingSource1
        // 
        this.bindingSource1.DataSource = typeof(TransmissionRatiosViewModel);
        // 
        // DifferentialStageView
        // 
        this.Controls.Add(this.lblPromptNext);
        this.Controls.Add(this.label2);
        this.Controls.Add(this._diffRatioTable);
        this.Name = "DifferentialStageView";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this._diffRatioTable, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this._diffRatioTable.ResumeLayout(false);
        this._diffRatioTable.PerformLayout();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatio1to4)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._rearDiffRatio)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._finalDriveRatio5to6)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this._transferRatio)).EndInit();
        ((System.ComponentModel.ISupportInitialize)(this.bindingSource1)).EndInit();
        this.ResumeLayout(false);
        this.PerformLayout();

	}


	#endregion

	private TransmissionRatiosViewModel _viewModel;
}
