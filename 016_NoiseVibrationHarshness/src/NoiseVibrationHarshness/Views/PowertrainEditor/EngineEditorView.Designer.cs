using System.Windows.Forms;

namespace NoiseVibrationHarshness.Views.PowertrainEditor;

partial class EngineEditorView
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
        components = new System.ComponentModel.Container();
        cbCylinderCount = new ComboBox();
        _bindingSource = new BindingSource(components);
        _cylinderCountBindingSource = new BindingSource(components);
        cbEngineConfiguration = new ComboBox();
        _engineConfigurationBindingSource = new BindingSource(components);
        EngineConfigurationLabel = new Label();
        CylinderCountLabel = new Label();
        cbEnginePosition = new ComboBox();
        _enginePositionBindingSource = new BindingSource(components);
        EnginePositionLabel = new Label();
        ((System.ComponentModel.ISupportInitialize)_bindingSource).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_cylinderCountBindingSource).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_engineConfigurationBindingSource).BeginInit();
        ((System.ComponentModel.ISupportInitialize)_enginePositionBindingSource).BeginInit();
        SuspendLayout();
        // 
        // cbCylinderCount
        // 
        cbCylinderCount.DataBindings.Add(new Binding("SelectedItem", _bindingSource, "SelectedCylinderCount", true));
        cbCylinderCount.DataSource = _cylinderCountBindingSource;
        cbCylinderCount.DropDownStyle = ComboBoxStyle.DropDownList;
        cbCylinderCount.Location = new System.Drawing.Point(284, 78);
        cbCylinderCount.Margin = new Padding(7, 7, 7, 7);
        cbCylinderCount.Name = "cbCylinderCount";
        cbCylinderCount.Size = new System.Drawing.Size(274, 37);
        cbCylinderCount.TabIndex = 0;
        // 
        // _bindingSource
        // 
        _bindingSource.DataSource = typeof(ViewModels.PowertrainEditor.EngineEditorViewModel);
        // 
        // _cylinderCountBindingSource
        // 
        _cylinderCountBindingSource.DataMember = "UserFilteredCylinderCounts";
        _cylinderCountBindingSource.DataSource = _bindingSource;
        // 
        // cbEngineConfiguration
        // 
        cbEngineConfiguration.DataBindings.Add(new Binding("SelectedValue", _bindingSource, "SelectedEngineConfiguration", true, DataSourceUpdateMode.Never));
        cbEngineConfiguration.DataSource = _engineConfigurationBindingSource;
        cbEngineConfiguration.DisplayMember = "Value";
        cbEngineConfiguration.DropDownStyle = ComboBoxStyle.DropDownList;
        cbEngineConfiguration.Location = new System.Drawing.Point(284, 20);
        cbEngineConfiguration.Margin = new Padding(7, 7, 7, 7);
        cbEngineConfiguration.Name = "cbEngineConfiguration";
        cbEngineConfiguration.Size = new System.Drawing.Size(274, 37);
        cbEngineConfiguration.TabIndex = 1;
        cbEngineConfiguration.ValueMember = "Key";
        cbEngineConfiguration.SelectionChangeCommitted += cbEngineConfiguration_SelectionChangeCommitted;
        // 
        // _engineConfigurationBindingSource
        // 
        _engineConfigurationBindingSource.DataMember = "EngineConfigurations";
        _engineConfigurationBindingSource.DataSource = _bindingSource;
        // 
        // EngineConfigurationLabel
        // 
        EngineConfigurationLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        EngineConfigurationLabel.ImeMode = ImeMode.NoControl;
        EngineConfigurationLabel.Location = new System.Drawing.Point(7, 11);
        EngineConfigurationLabel.Margin = new Padding(7, 0, 7, 0);
        EngineConfigurationLabel.Name = "EngineConfigurationLabel";
        EngineConfigurationLabel.Size = new System.Drawing.Size(262, 58);
        EngineConfigurationLabel.TabIndex = 2;
        EngineConfigurationLabel.Text = "Engine Configuration";
        EngineConfigurationLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // CylinderCountLabel
        // 
        CylinderCountLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        CylinderCountLabel.ImeMode = ImeMode.NoControl;
        CylinderCountLabel.Location = new System.Drawing.Point(7, 69);
        CylinderCountLabel.Margin = new Padding(7, 0, 7, 0);
        CylinderCountLabel.Name = "CylinderCountLabel";
        CylinderCountLabel.Size = new System.Drawing.Size(262, 58);
        CylinderCountLabel.TabIndex = 3;
        CylinderCountLabel.Text = "Cylinders";
        CylinderCountLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // cbEnginePosition
        // 
        cbEnginePosition.DataBindings.Add(new Binding("SelectedValue", _bindingSource, "SelectedEnginePosition", true));
        cbEnginePosition.DataSource = _enginePositionBindingSource;
        cbEnginePosition.DisplayMember = "Value";
        cbEnginePosition.DropDownStyle = ComboBoxStyle.DropDownList;
        cbEnginePosition.Location = new System.Drawing.Point(284, 136);
        cbEnginePosition.Margin = new Padding(7, 7, 7, 7);
        cbEnginePosition.Name = "cbEnginePosition";
        cbEnginePosition.Size = new System.Drawing.Size(274, 37);
        cbEnginePosition.TabIndex = 4;
        cbEnginePosition.ValueMember = "Key";
        cbEnginePosition.SelectionChangeCommitted += cbEnginePosition_SelectionChangeCommitted;
        // 
        // _enginePositionBindingSource
        // 
        _enginePositionBindingSource.DataMember = "EnginePositions";
        _enginePositionBindingSource.DataSource = _bindingSource;
        // 
        // EnginePositionLabel
        // 
        EnginePositionLabel.Font = new System.Drawing.Font("Microsoft Sans Serif", 8.25F);
        EnginePositionLabel.ImeMode = ImeMode.NoControl;
        EnginePositionLabel.Location = new System.Drawing.Point(7, 127);
        EnginePositionLabel.Margin = new Padding(7, 0, 7, 0);
        EnginePositionLabel.Name = "EnginePositionLabel";
        EnginePositionLabel.Size = new System.Drawing.Size(262, 58);
        EnginePositionLabel.TabIndex = 5;
        EnginePositionLabel.Text = "Engine Position";
        EnginePositionLabel.TextAlign = System.Drawing.ContentAlignment.MiddleRight;
        // 
        // EngineEditorView
        // 
        AutoScaleDimensions = new System.Drawing.SizeF(14F, 29F);
        AutoScaleMode = AutoScaleMode.Font;
        Controls.Add(cbEnginePosition);
        Controls.Add(EnginePositionLabel);
        Controls.Add(cbCylinderCount);
        Controls.Add(cbEngineConfiguration);
        Controls.Add(EngineConfigurationLabel);
        Controls.Add(CylinderCountLabel);
        Margin = new Padding(7, 7, 7, 7);
        Name = "EngineEditorView";
        Size = new System.Drawing.Size(570, 201);
        ((System.ComponentModel.ISupportInitialize)_bindingSource).EndInit();
        ((System.ComponentModel.ISupportInitialize)_cylinderCountBindingSource).EndInit();
        ((System.ComponentModel.ISupportInitialize)_engineConfigurationBindingSource).EndInit();
        ((System.ComponentModel.ISupportInitialize)_enginePositionBindingSource).EndInit();
        ResumeLayout(false);
    }

    #endregion
    private ComboBox cbCylinderCount;
    private ComboBox cbEngineConfiguration;
    private Label EngineConfigurationLabel;
    private Label CylinderCountLabel;
    private BindingSource _bindingSource;
    private BindingSource _cylinderCountBindingSource;
    private BindingSource _engineConfigurationBindingSource;
    private ComboBox cbEnginePosition;
    private Label EnginePositionLabel;
    private BindingSource _enginePositionBindingSource;
}
