using System.ComponentModel;
using System.Windows.Forms;

partial class EngineInformationStageView
{
	/// <summary> 
	/// Required designer variable.
	/// </summary>
	private IContainer components = null;

	#region Windows Form Designer generated code
	private Label label2;
	private Label lblPromptNext;
	private NoiseVibrationHarshness.Views.PowertrainEditor.EngineEditorView _engineEditorView;
	/// <summary> 
	/// Required method for Designer support - do not modify 
	/// the contents of this method with the code editor.
	/// </summary>
	private void InitializeComponent()
	{
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(EngineInformationStageView));
        this.label2 = new System.Windows.Forms.Label();
        this.lblPromptNext = new System.Windows.Forms.Label();
        this._engineEditorView = new NoiseVibrationHarshness.Views.PowertrainEditor.EngineEditorView();
        this.SuspendLayout();
        resources.ApplyResources(this.Description, "Description");
        resources.ApplyResources(this.label2, "label2");
        this.label2.Name = "label2";
        resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
        this.lblPromptNext.Name = "lblPromptNext";
        resources.ApplyResources(this._engineEditorView, "_engineEditorView");
        this._engineEditorView.Name = "_engineEditorView";
        this._engineEditorView.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // EngineInformationStageView
        // 
        this.Controls.Add(this._engineEditorView);
        this.Controls.Add(this.lblPromptNext);
        this.Controls.Add(this.label2);
        this.Name = "EngineInformationStageView";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.Description, 0);
        this.Controls.SetChildIndex(this.label2, 0);
        this.Controls.SetChildIndex(this.lblPromptNext, 0);
        this.Controls.SetChildIndex(this._engineEditorView, 0);
        this.ResumeLayout(false);
        this.PerformLayout();

	}

	#endregion
}
