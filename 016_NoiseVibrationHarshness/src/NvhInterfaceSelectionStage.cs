/*
 * A wizard step that reuses the shared interface-selection stage and adds one behaviour: each time
 * the step is shown, it tells subscribers to switch to the Setup tab. It is exposed through
 * IMoveToTabNotifier, so the host can listen to this step the same way it listens to the other
 * stages.
 */
using System;
using TSWizards;
using NoiseVibrationHarshness.Gui;

partial class NvhInterfaceSelectionStage : MelnoZa.Common.WizardSteps.InterfaceSelectionStage, IMoveToTabNotifier
{
    public event Action<NVHTab> MoveToTab;
    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        // The null-conditional call means raising the event with no subscribers does nothing.
        MoveToTab?.Invoke(tab);
    }

    protected override void OnShowStep(ShowStepEventArgs e)
    {
        // The base step is displayed first, and the tab change is requested only after that.
        base.OnShowStep(e);
        InvokeMoveToTabEvent(NVHTab.Setup);
    }

    public NvhInterfaceSelectionStage()
    {
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            components?.Dispose();
        }

        base.Dispose(disposing);
    }
}

partial class NvhInterfaceSelectionStage
{
    /// <summary>
    /// Required designer variable.
    /// </summary>
    private System.ComponentModel.IContainer components = null;

    #region Component Designer generated code

    /// <summary>
    /// Required method for Designer support - do not modify
    /// the contents of this method with the code editor.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new System.ComponentModel.Container();
        this.SuspendLayout();
        // 
        // NVHInterfaceSelectionStage
        // 
        this.Name = "NVHInterfaceSelectionStage";
        this.ResumeLayout(false);
    }
    #endregion
}
