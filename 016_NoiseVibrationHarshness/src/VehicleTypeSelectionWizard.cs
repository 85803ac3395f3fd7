/*
 * Hosts a single vehicle type or category selection step built from a vehicle category and a
 * communication interface, and exposes VehicleType through IVehicleTypeHolder. The step is added
 * when the base wizard loads steps, and only when both inputs pass the Global.Assigned check.
 */
using System;
using Velbebex.Automotive.VehicleTypeDefinitions.General;
using NoiseVibrationHarshness.Gui.Wizards;
using NoiseVibrationHarshness.Gui.Wizards.Stages;
using TSWizards;
using VehicleCategory = Velbebex.Automotive.VehicleTypeDefinitions.General.VehicleCategory;
using QuavoRix;
using MelnoZa.Common;
using MelnoZa.Common.WizardSteps;
using Velbebex.Automotive.VehicleCommunicationInterfaceDetection;
using VehicleCommunicationInterface = Velbebex.Automotive.VehicleCommunicationInterfaceDetection.VehicleCommunicationInterface;

internal class VehicleTypeSelectionWizard : BaseWizard, IVehicleTypeHolder
{
    private VehicleType _vehicleType;
    private readonly VehicleCategory _vehicleCategory;
    private readonly VehicleCommunicationInterface _vehicleCommunicationInterface;
    private System.ComponentModel.IContainer components;

    public VehicleTypeSelectionWizard()
    {
        this.InitializeComponent();
    }

    /// <summary>
    /// Only stores the two inputs that OnLoadSteps reads back through Category and
    /// CommunicationInterface.
    /// </summary>
    public VehicleTypeSelectionWizard(VehicleCategory vehicleCategory, VehicleCommunicationInterface vehicleCommunicationInterface)
    {
        this._vehicleCategory = vehicleCategory;
        this._vehicleCommunicationInterface = vehicleCommunicationInterface;
    }

    /// <summary>
    /// Plain read-write slot; nothing in this class assigns it, so it keeps its default until
    /// another party sets it.
    /// </summary>
    public VehicleType VehicleType
    {
        get
        {
            return _vehicleType;
        }
        set
        {
            this._vehicleType = value;
        }
    }

    public VehicleCategory Category { get { return this._vehicleCategory; } }

    public VehicleCommunicationInterface CommunicationInterface { get { return this._vehicleCommunicationInterface; } }

    protected override void OnLoadSteps(EventArgs e)
    {
        // The base handler runs first; the title is then cleared and the icon and maximize box
        // hidden, replacing the single-space title set in the designer code.
        base.OnLoadSteps(e);
        this.Text = string.Empty;
        ShowIcon = false;
        MaximizeBox = false;

        if (Global.Assigned(Category, CommunicationInterface))
        {
            VehicleTypeOrCategoryStage stage = new VehicleTypeOrCategoryStage(Category, CommunicationInterface);
            // One generated unique name both registers the stage and makes it the first step
            // shown.
            string stepName = VehicleTypeOrCategoryStage.GetNewUniqueStepName();
            AddStep(stepName, stage);
            FirstStepName = stepName;
        }
    }

    protected override void Dispose(bool disposing)
    {
        if (disposing)
        {
            if (this.components != null)
            {
                this.components.Dispose();
            }
        }
        base.Dispose(disposing);
    }

    private void InitializeComponent()
    {
        this.SuspendLayout();
        // 
        // panelStep
        // 
        this.PanelStep.BackColor = System.Drawing.SystemColors.Control;
        this.PanelStep.Location = new System.Drawing.Point(0, 66);
        this.PanelStep.Size = new System.Drawing.Size(488, 259);
        // 
        // VehicleTypeSelectionWizard
        // 
        this.AutoScaleDimensions = new System.Drawing.SizeF(6F, 13F);
        this.AutoScaleMode = System.Windows.Forms.AutoScaleMode.Font;
        this.ClientSize = new System.Drawing.Size(488, 365);
        this.MaximizeBox = false;
        this.Name = "VehicleTypeSelectionWizard";
        this.ShowIcon = false;
        this.Text = " ";
        this.ResumeLayout(false);
    }
}
