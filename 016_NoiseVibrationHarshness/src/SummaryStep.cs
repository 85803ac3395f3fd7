/*
 * A final wizard step that reports completion and offers a link to an introduction help page. Each
 * time it is shown, it asks listeners to switch the main view to the record and analyse tab.
 * Finishing the wizard raises Finished before the base finish logic runs. MoveToTab and Finished
 * are its only outgoing signals.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Help;

internal class SummaryStep : MelnoZa.Common.WizardSteps.BaseStepNoHelp, IMoveToTabNotifier
{
    private EventHandler finished;

    private Action<NVHTab> moveToTabEvent;

    private IContainer components;

    private Label lblCompleted;

    private LinkLabel lnkShowHelp;

    public SummaryStep()
    {
        this.InitializeComponent();
    }

    protected override CreateParams CreateParams
    {
        get
        {
            CreateParams createParams = base.CreateParams;
            // Adds one extra extended window style bit to whatever the base class sets.
            createParams.ExStyle = createParams.ExStyle | 0x2000000;
            return createParams;
        }
    }

    public event EventHandler Finished
    {
        add { this.finished = (EventHandler)Delegate.Combine(this.finished, value); }

        remove { this.finished = (EventHandler)Delegate.Remove(this.finished, value); }
    }

    public event Action<NVHTab> MoveToTab
    {
        add { this.moveToTabEvent = (Action<NVHTab>)Delegate.Combine(this.moveToTabEvent, value); }

        remove { this.moveToTabEvent = (Action<NVHTab>)Delegate.Remove(this.moveToTabEvent, value); }
    }

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        this.moveToTabEvent?.Invoke(tab);
    }

    protected override void OnFinish()
    {
        // Finished is raised with a null sender and null arguments, so handlers must not rely on
        // either.
        this.finished?.Invoke(null, null);

        base.OnFinish();
    }

    protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        // Raised on every showing, including a return from a later step, so the tab switch is
        // requested each time.
        this.InvokeMoveToTabEvent(NVHTab.RecordAnalyse);
    }

    private void lnkShowHelp_LinkClicked(object sender, LinkLabelLinkClickedEventArgs e)
    {
        InformationDisplayController.LoadHelpFile(this, "2-0-introduction.html");
    }

    #region Using system
    /// <summary>
    /// Clean up any resources being used.
    /// </summary>
    protected override void Dispose(bool disposing)
    {
        if (disposing) {
            if (this.components != null) {
                this.components.Dispose();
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
        this.components = new Container();
        System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(SummaryStep));
        this.lblCompleted = new Label();
        this.lnkShowHelp = new LinkLabel();
        this.SuspendLayout();
        // 
        // Description
        // 
        resources.ApplyResources(Description, "Description");
        // 
        // lblCompleted
        // 
        resources.ApplyResources(this.lblCompleted, "lblCompleted");
        this.lblCompleted.Name = "lblCompleted";
        // 
        // lnkShowHelp
        // 
        resources.ApplyResources(this.lnkShowHelp, "lnkShowHelp");
        this.lnkShowHelp.Name = "lnkShowHelp";
        this.lnkShowHelp.TabStop = true;
        this.lnkShowHelp.LinkClicked += new LinkLabelLinkClickedEventHandler(this.lnkShowHelp_LinkClicked);
        // 
        // CompletedStage
        // 
        this.Controls.Add(this.lnkShowHelp);
        this.Controls.Add(this.lblCompleted);
        this.Name = "CompletedStage";
        resources.ApplyResources(this, "$this");
        this.Controls.SetChildIndex(this.lblCompleted, 0);
        this.Controls.SetChildIndex(Description, 0);
        this.Controls.SetChildIndex(this.lnkShowHelp, 0);
        this.ResumeLayout(false);
        this.PerformLayout();
    }
    #endregion

    #endregion
}
