partial class VibrationWizard
{
    private System.ComponentModel.IContainer components;

    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(VibrationWizard));
        this.SuspendLayout();
        // 
        // _helpButton
        // 
        resources.ApplyResources(this._helpButton, "_helpButton");
        // 
        // wizardTop
        // 
        resources.ApplyResources(this.WizardTop, "wizardTop");
        // 
        // panelStep
        // 
        this.PanelStep.BackColor = System.Drawing.SystemColors.Control;
        resources.ApplyResources(this.PanelStep, "panelStep");
        // 
        // VibrationWizard
        // 
        resources.ApplyResources(this, "$this");
        this.MaximizeBox = false;
        this.Name = "VibrationWizard";
        this.ShowIcon = false;
        this.Title = "";
        this.LoadSteps += new System.EventHandler(this.VibrationWizard_VibrationWizardLoadSteps);
        this.ResumeLayout(false);
    }
}
