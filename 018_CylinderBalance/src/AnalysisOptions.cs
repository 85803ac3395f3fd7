/*
 * Wizard step for choosing how many cylinders to analyse. The chosen count is stored in
 * Persistence and mirrored in CylinderSelector's static CylinderCount. InitializeComponent copies
 * the stored count into the selector's static field. RefreshSelector runs at construction and each
 * time the step is shown; it hooks the selector's change event, pushes the stored count into the
 * selector and sets the step text. When the selector reports a change, its static count is copied
 * back to Persistence.
 */
using CylinderBalance;
using CylinderBalance.Properties;
using MelnoZa.Common;
using Velbebex.Common;
using System;
using System.ComponentModel;
using System.Diagnostics;
using System.Drawing;
using System.Windows.Forms;
using TSWizards;

class AnalysisOptions : BaseStep
{
    #region MediaComponents

    private IContainer components;
    private Label dividerLabel;
    private Label infoLabel;
    private CylinderSelector cylinderSelector;
    private Label noteLabel;

    /// <summary>
    /// Static pass-through to Persistence, so every instance of this step shares one count.
    /// </summary>
    static public int CylinderCount
    {
        get { return Persistence.CylinderCount; }
        set { Persistence.CylinderCount = value; }
    }

    #endregion

    #region Constructors

    public AnalysisOptions()
    {
        this.InitializeComponent();
        RefreshSelector();
    }

    #endregion

    #region Methods
    public void RefreshSelector()
    {
        cylinderSelector.OnOptionChangeEvent += CylinderSelector_OnOptionChangeEvent;

        cylinderSelector.SetCylinder(CylinderCount);
        StepDescription = Resources.MessageSelectCylindersStepDescription;
    }

    private void OnStepShow(object sender, ShowStepEventArgs e)
    {
        Tracer.WriteLine(TraceLevel.Info, "Show Step 1", true);
        RefreshSelector();
    }

    /// <summary>
    /// Copies the selector's static count into persistence, then updates the selector's buttons.
    /// sender must be a CylinderSelector, or selector is null and the call throws.
    /// </summary>
    private void CylinderSelector_OnOptionChangeEvent(object sender, EventArgs e)
    {
        var selector = sender as CylinderSelector;
        CylinderCount = CylinderSelector.CylinderCount;
        selector.ButtonCylCntUpdate();
    }

    #endregion

    #region Windows Component Designer

    protected override void Dispose(bool disposing)
    {
        if (disposing && this.components != null)
        {
            this.components.Dispose();
        }
        base.Dispose(disposing);
    }

    /// <summary>
    /// Each SetChildIndex call moves its control to the front of the z-order, so noteLabel ends
    /// frontmost and Description ends behind the others.
    /// </summary>
    private void InitializeComponent()
    {
        this.components = new Container();
        ComponentResourceManager resources = new ComponentResourceManager(typeof(AnalysisOptions));
        this.dividerLabel = new Label();
        this.infoLabel = new Label();
        this.cylinderSelector = new CylinderSelector();
        this.noteLabel = new Label();
        base.SuspendLayout();
        this.dividerLabel.BorderStyle = BorderStyle.Fixed3D;
        resources.ApplyResources(this.dividerLabel, "label11");
        this.dividerLabel.MaximumSize = new Size(0, 2);
        this.dividerLabel.Name = "label11";
        resources.ApplyResources(this.infoLabel, "label1");
        this.infoLabel.Name = "label1";
        CylinderSelector.CylinderCount = Persistence.CylinderCount;
        this.cylinderSelector.HideNonCylinderButtons = true;
        resources.ApplyResources(this.cylinderSelector, "cylinderSelector1");
        this.cylinderSelector.Name = "cylinderSelector1";
        resources.ApplyResources(this.noteLabel, "label2");
        this.noteLabel.Name = "label2";
        base.Controls.Add(this.noteLabel);
        base.Controls.Add(this.dividerLabel);
        base.Controls.Add(this.infoLabel);
        base.Controls.Add(this.cylinderSelector);
        base.Name = "Stage1CylinderSetup";
        base.Controls.SetChildIndex(this.Description, 0);
        base.Controls.SetChildIndex(this.cylinderSelector, 0);
        base.Controls.SetChildIndex(this.infoLabel, 0);
        base.Controls.SetChildIndex(this.dividerLabel, 0);
        base.Controls.SetChildIndex(this.noteLabel, 0);
        base.ShowStep += new ShowStepEventHandler(this.OnStepShow);
        base.ResumeLayout(false);
        base.PerformLayout();
    }

    #endregion
}
