/*
 * Shows an EngineEditorViewModel's engine configuration, cylinder count and engine position in
 * drop-down lists, each filled through a binding source chained to _bindingSource. Cylinder count
 * is written back by its binding, while the two commit handlers push configuration and position,
 * so DataContext must be set before the user picks.
 */
using System;
using System.Windows.Forms;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;
using NoiseVibrationHarshness.VehicleDetails;
using NoiseVibrationHarshness.Vibrations;
using System.Drawing;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

public partial class EngineEditorView : UserControl
{
    public EngineEditorView()
    {
        InitializeComponent();
        // Resource text replaces the designer's fixed label text.
        CylinderCountLabel.Text = Properties.Resources.CylinderCount;
        EngineConfigurationLabel.Text = Properties.Resources.EngineConfiguration;
        EnginePositionLabel.Text = Properties.Resources.EnginePosition;
    }

    public EngineEditorViewModel DataContext
    {
        private get => (EngineEditorViewModel)_bindingSource.DataSource;
        set
        {
            _bindingSource.DataSource = value;
            // Mono drops a chained source's DataMember that the designer sets while _bindingSource
            // initialises; naming them again once the view model is in place keeps the lists bound.
            _cylinderCountBindingSource.DataMember = "UserFilteredCylinderCounts";
            _engineConfigurationBindingSource.DataMember = "EngineConfigurations";
            _enginePositionBindingSource.DataMember = "EnginePositions";
            if (value is not null)
            {
                // Visibility is read only on assignment; a null value leaves both controls as they
                // were.
                EnginePositionLabel.Visible = cbEnginePosition.Visible = value.EnginePositionVisible;
            }
        }
    }

    [System.ComponentModel.Category("Appearance")]

    public ContentAlignment TextAlign
    {
        get
        {
            return EngineConfigurationLabel.TextAlign;
        }
        set
        {
            // The position label keeps its designer alignment, and the getter reports only the
            // configuration label.
            EngineConfigurationLabel.TextAlign = CylinderCountLabel.TextAlign = value;
        }
    }

    void cbEngineConfiguration_SelectionChangeCommitted(object sender, EventArgs e)
    {
        // The configuration binding never updates its source, so this handler alone stores the
        // pick; SelectedValue is the chosen entry's Key.
        DataContext.SelectedEngineConfiguration = (EngineConfiguration)cbEngineConfiguration.SelectedValue;
    }

    void cbEnginePosition_SelectionChangeCommitted(object sender, EventArgs e)
    {
        DataContext.SelectedEnginePosition = (EnginePosition)cbEnginePosition.SelectedValue;
    }
}
