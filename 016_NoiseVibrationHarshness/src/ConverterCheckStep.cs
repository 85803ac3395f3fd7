using System;
using System.Windows.Forms;
using NoiseVibrationHarshness.Gui;

/// <summary>
/// First wizard step: tells whether an oscilloscope is connected. With one present the wizard goes on
/// to the next step; without one this step is where the user leaves the wizard, raising Finished.
/// </summary>
internal class ConverterCheckStep : MelnoZa.Common.WizardSteps.BaseStepNoHelp, IMoveToTabNotifier
{
    private readonly Label _lblStatus;

    public ConverterCheckStep()
    {
        _lblStatus = new Label { Dock = DockStyle.Fill, AutoSize = false };
        Controls.Add(_lblStatus);
        _lblStatus.BringToFront();
        SetConverterPresent(false);
    }

    public event Action<NVHTab> MoveToTab;

    public event Action Finished;

    /// <summary>
    /// The name of the help topic shown for this step.
    /// </summary>
    public string HelpName { get; set; }

    public void SetConverterPresent(bool present)
    {
        _lblStatus.Text = present
            ? "An oscilloscope is connected. Click Next to set up the NVH measurement."
            : "No oscilloscope is connected. Connect the oscilloscope, then click Next to set up the NVH measurement.";
    }

    public void InvokeMoveToTabEvent(NVHTab tab)
    {
        MoveToTab?.Invoke(tab);
    }

    protected override void OnShowStep(TSWizards.ShowStepEventArgs e)
    {
        base.OnShowStep(e);
        InvokeMoveToTabEvent(NVHTab.Setup);
    }

    protected override void OnFinish()
    {
        Finished?.Invoke();
        base.OnFinish();
    }
}
