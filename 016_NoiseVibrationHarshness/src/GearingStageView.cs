/*
 * Wizard step for choosing a transmission type, a gear count and per-gear ratios, kept in sync
 * with a GearboxViewModel in both directions. The Model setter binds the view model through the
 * binding source, copies its state into the controls and subscribes to its property and gear-ratio
 * collection events. OnViewModelPropertyChanged and OnViewModelGearRatiosCollectionChanged then
 * push each model change back into the controls, while the combo box handler writes the selected
 * type to the model. The step also receives tach input changes and hides itself, moving on in the
 * same direction, when road-speed input is unavailable.
 */
using System;
using System.Collections.Specialized;
using System.ComponentModel;
using System.Drawing;
using System.Linq;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness;
using NoiseVibrationHarshness.Gui;
using NoiseVibrationHarshness.Gui.NVHDatabase;
using NoiseVibrationHarshness.Tach;
using NoiseVibrationHarshness.Vibrations;
using TSWizards;

internal class GearingStageView : BaseStepNoHelp, ITachInputChangedListener, ITachInputSelector
{
	private GearboxViewModel _viewModel;
	private IContainer components;
	private NumericUpDown numericUpDownGearCount;
	private Label label36;
	private Label label35;
	private ComboBox comboBoxTransmissionType;
	private Label label2;
	private TableLayoutPanel tableLayoutPanel1;
	private Label lblRoadSpeedWarning;
	private Label lblOptionalStage;
	private GearRatioEditor gearRatioEditor;
	private Velbebex.Common.Controls.Skinned.Label _gearLabel;
	private Velbebex.Common.Controls.Skinned.Label _ratioLabel;
	private BindingSource _bindingSource;

	public GearingStageView(IServiceProvider serviceProvider)
		: this(serviceProvider.GetRequiredService<GearboxViewModel>())
	{
	}

	// Main constructor
	public GearingStageView(GearboxViewModel viewModel)
	{
		InitializeComponent();

		// The gear count maximum set in the designer is overwritten here with the analyser's
		// supported maximum, before the model's gear count is bound.
		numericUpDownGearCount.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;

		Model = viewModel;

		// Both skinned header labels take the font of label36 so the headings match the gear-count
		// label.
		_gearLabel.Font = _ratioLabel.Font = label36.Font;

		gearRatioEditor.MinimumGearRatioValue = 0.0M;
		gearRatioEditor.MaximumGearRatioValue = 20;

		// Unsubscribing on Disposed stops the view model from keeping this view alive through its
		// event handlers.
		Disposed += OnDisposed;
	}

	public GearboxViewModel Model
	{
		private get => (GearboxViewModel)_bindingSource.DataSource;
		set
		{
			// Detaching from the previous model first means its events can no longer update these
			// controls once it is replaced.
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
				_viewModel.GearRatios.CollectionChanged -= OnViewModelGearRatiosCollectionChanged;
			}

			_viewModel = value;

			// The data source is set before the controls below, so the SelectedIndexChanged raised
			// by setting the combo box writes to the new model, not the old one.
			_bindingSource.DataSource = value;
			if (value != null)
			{
				_gearLabel.Visible = _ratioLabel.Visible = value.GearCount > 0;
				numericUpDownGearCount.Enabled = value.IsFinalDriveEditable;
				comboBoxTransmissionType.Enabled = value.IsVisible;
				// The combo box index is the enum's integer value, so the order of its four items
				// must match TransmissionGearType.
				comboBoxTransmissionType.SelectedIndex = (int)value.TransmissionGearType;
				lblOptionalStage.Visible = value.IsGearRatioEditable;
				// The editor's ratio rows are filled from a snapshot array of the model's ratios.
				BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(value.GearRatios.ToArray(), gearRatioEditor.GearRatios);
				value.PropertyChanged += OnViewModelPropertyChanged;
				value.GearRatios.CollectionChanged += OnViewModelGearRatiosCollectionChanged;
			}
		}
	}

	// Tach tool changed handler
	public void OnTachInputChanged(TachInputTypes tachInputType)
	{
		Model.TachInput = tachInputType;
	}

	public void RegisterTachListener(ITachController tachController)
	{
		tachController.AddTachInputChangedListener(this);
	}

	public void UnregisterTachListener(ITachController tachController)
	{
		tachController.RemoveTachInputChangedListener(this);
	}

	public void SetInputType(TachInputTypes tachInputTypes)
	{
		Model.TachInput = tachInputTypes;
	}

	protected override void OnShowStep(ShowStepEventArgs args)
	{
		base.OnShowStep(args);

		// Skip this stage if it's not available/necessary
		IsVisible = Model.IsRoadSpeedInputAvailable;
		// The step is skipped in the direction of travel, so going back from a later step does not
		// bounce forward again.
		if (IsVisible == false) // Advance to next screen if necessary
		{
			if (args.Direction == BaseWizard.StepDirection.Forward)
				Wizard.MoveNext();
			else
				Wizard.MoveBack();
		}
	}

	private void OnViewModelPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(GearboxViewModel.GearCount))
		{
			// Outside the advanced editor the maximum is raised to fit the model, e.g. a supported
			// maximum of 8 and a model count of 10 gives a maximum of 10, so the bound value is
			// not outside the control's range.
			if (VibrationAnalyser.UseAdvancedPowertrainEditor)
				numericUpDownGearCount.Maximum = VibrationAnalyser.MaximumNumberOfGearsSupported;
			else
				numericUpDownGearCount.Maximum = Math.Max(VibrationAnalyser.MaximumNumberOfGearsSupported, Model.GearCount);
			_gearLabel.Visible = _ratioLabel.Visible = Model.GearCount > 0;
			// The editor is resized to the new gear count first, padding with the minimum ratio,
			// and then overwritten with the model's ratios.
			gearRatioEditor.GearRatios.SetCount(Model.GearCount, gearRatioEditor.MinimumGearRatioValue);
			BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(Model.GearRatios.ToArray(), gearRatioEditor.GearRatios);
		}
		else if (e.PropertyName == "IsGearCountEditable")
			numericUpDownGearCount.Enabled = Model.IsFinalDriveEditable;
		else if (e.PropertyName == "IsTransmissionGearTypeEditable")
			comboBoxTransmissionType.Enabled = Model.IsVisible;
		else if (e.PropertyName == "OptionalStageWarningVisible")
			lblOptionalStage.Visible = Model.IsGearRatioEditable;
		else if (e.PropertyName == nameof(GearboxViewModel.TransmissionGearType))
		{
			var transmissionGearType = Model.TransmissionGearType;
			comboBoxTransmissionType.SelectedIndex = (int)transmissionGearType;
			// The transmission type sets the control's minimum gear count before the gear count
			// itself is adjusted.
			BasicDatabasePopup.UpdateMinimumNumberOfGearsInUiBasedOnTransmissionType(transmissionGearType, numericUpDownGearCount);
			BasicDatabasePopup.UpdateNumberOfGearsInUiBasedOnTransmissionType(transmissionGearType, numericUpDownGearCount);
		}
		else if (e.PropertyName == nameof(GearboxViewModel.IsRoadSpeedWarningVisible))
			lblRoadSpeedWarning.Visible = Model.IsRoadSpeedWarningVisible;
	}

	private void OnComboBoxTransmissionTypeSelectedIndexChanged(object sender, EventArgs e)
	{
		Model.TransmissionGearType = (TransmissionGearType)comboBoxTransmissionType.SelectedIndex;
	}

	private void OnViewModelGearRatiosCollectionChanged(object sender, NotifyCollectionChangedEventArgs e)
	{
		// Any change to the collection, whatever its kind, re-copies the whole ratio list into the
		// editor.
		BasicDatabasePopup.InitializeGearRatioEditorWithGearRatioValues(Model.GearRatios.ToArray(), gearRatioEditor.GearRatios);
	}

	protected override void Dispose(bool disposing)
	{
		if (disposing)
		{
			components?.Dispose();
		}
		base.Dispose(disposing);
	}

	private void InitializeComponent()
	{
		this.components = new System.ComponentModel.Container();
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(GearingStageView));
		this.numericUpDownGearCount = new System.Windows.Forms.NumericUpDown();
		this._bindingSource = new System.Windows.Forms.BindingSource(this.components);
		this.label36 = new System.Windows.Forms.Label();
		this.label35 = new System.Windows.Forms.Label();
		this.comboBoxTransmissionType = new System.Windows.Forms.ComboBox();
		this.tableLayoutPanel1 = new System.Windows.Forms.TableLayoutPanel();
		this.label2 = new System.Windows.Forms.Label();
		this.lblRoadSpeedWarning = new System.Windows.Forms.Label();
		this.lblOptionalStage = new System.Windows.Forms.Label();
		this._gearLabel = new Velbebex.Common.Controls.Skinned.Label();
		this._ratioLabel = new Velbebex.Common.Controls.Skinned.Label();
		this.gearRatioEditor = new NoiseVibrationHarshness.Gui.GearRatioEditor();
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this._bindingSource)).BeginInit();
		this.tableLayoutPanel1.SuspendLayout();
		this.SuspendLayout();
		// 
		// Description
		// 
		resources.ApplyResources(this.Description, "Description");
		// 
		// numericUpDownGearCount
		// 
		this.numericUpDownGearCount.DataBindings.Add(new System.Windows.Forms.Binding("Value", this._bindingSource, "GearCount", true));
		resources.ApplyResources(this.numericUpDownGearCount, "numericUpDownGearCount");
		this.numericUpDownGearCount.Maximum = new decimal(new int[] { 8, 0, 0, 0 });
		this.numericUpDownGearCount.Name = "numericUpDownGearCount";
		this.numericUpDownGearCount.Value = new decimal(new int[] { 5, 0, 0, 0 });
		// 
		// _bindingSource
		// 
		this._bindingSource.DataSource = typeof(GearboxViewModel);
		// 
		// label36
		// 
		resources.ApplyResources(this.label36, "label36");
		this.label36.Name = "label36";
		// 
		// label35
		// 
		resources.ApplyResources(this.label35, "label35");
		this.label35.Name = "label35";
		// 
		// comboBoxTransmissionType
		// 
		this.comboBoxTransmissionType.FormattingEnabled = true;
		this.comboBoxTransmissionType.Items.AddRange(new object[] {
			resources.GetString("comboBoxTransmissionType.Items"),
			resources.GetString("comboBoxTransmissionType.Items1"),
			resources.GetString("comboBoxTransmissionType.Items2"),
			resources.GetString("comboBoxTransmissionType.Items3")});
		resources.ApplyResources(this.comboBoxTransmissionType, "comboBoxTransmissionType");
		this.comboBoxTransmissionType.Name = "comboBoxTransmissionType";
		this.comboBoxTransmissionType.SelectedIndexChanged += new System.EventHandler(this.OnComboBoxTransmissionTypeSelectedIndexChanged);
		// 
		// tableLayoutPanel1
		// 
		resources.ApplyResources(this.tableLayoutPanel1, "tableLayoutPanel1");
		this.tableLayoutPanel1.Controls.Add(this.comboBoxTransmissionType, 1, 0);
		this.tableLayoutPanel1.Controls.Add(this.label35, 0, 0);
		this.tableLayoutPanel1.Controls.Add(this.numericUpDownGearCount, 1, 1);
		this.tableLayoutPanel1.Controls.Add(this.label36, 0, 1);
		this.tableLayoutPanel1.Name = "tableLayoutPanel1";
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// lblRoadSpeedWarning
		// 
		resources.ApplyResources(this.lblRoadSpeedWarning, "lblRoadSpeedWarning");
		this.lblRoadSpeedWarning.Name = "lblRoadSpeedWarning";
		// 
		// lblOptionalStage
		// 
		resources.ApplyResources(this.lblOptionalStage, "lblOptionalStage");
		this.lblOptionalStage.Name = "lblOptionalStage";
		// 
		// _gearLabel
		// 
		resources.ApplyResources(this._gearLabel, "_gearLabel");
		this._gearLabel.BackColor = System.Drawing.SystemColors.Control;
		this._gearLabel.Name = "_gearLabel";
		// 
		// _ratioLabel
		// 
		resources.ApplyResources(this._ratioLabel, "_ratioLabel");
		this._ratioLabel.BackColor = System.Drawing.SystemColors.Control;
		this._ratioLabel.Name = "_ratioLabel";
		// 
		// gearRatioEditor
		// 
		resources.ApplyResources(this.gearRatioEditor, "gearRatioEditor");
		this.gearRatioEditor.GapBelowHeadings = 6;
		this.gearRatioEditor.GearRatioDecimalPlaces = 3;
		this.gearRatioEditor.GearRatioIncrement = new decimal(new int[] { 1, 0, 0, 65536 });
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.GearRatios.Add(new decimal(new int[] { 0, 0, 0, 0 }));
		this.gearRatioEditor.HeadingsVisible = false;
		this.gearRatioEditor.IgnoreUpDownValueChangeEvents = false;
		this.gearRatioEditor.MaximumGearRatioValue = new decimal(new int[] { 20, 0, 0, 0 });
		this.gearRatioEditor.MinimumGearRatioValue = new decimal(new int[] { 0, 0, 0, 0 });
		this.gearRatioEditor.Name = "gearRatioEditor";
		this.gearRatioEditor.NumberingDirection = NoiseVibrationHarshness.Gui.NumberingDirection.Right;
		this.gearRatioEditor.ShowHeadingsOnlyOnFirstColumn = true;
		this.gearRatioEditor.VerticalGapBetweenGears = 6;
		// 
		// GearingStageView
		// 
		this.Controls.Add(this._ratioLabel);
		this.Controls.Add(this._gearLabel);
		this.Controls.Add(this.gearRatioEditor);
		this.Controls.Add(this.lblOptionalStage);
		this.Controls.Add(this.label2);
		this.Controls.Add(this.tableLayoutPanel1);
		this.Controls.Add(this.lblRoadSpeedWarning);
		this.Name = "GearingStageView";
		resources.ApplyResources(this, "$this");
		this.Controls.SetChildIndex(this.lblRoadSpeedWarning, 0);
		this.Controls.SetChildIndex(this.tableLayoutPanel1, 0);
		this.Controls.SetChildIndex(this.label2, 0);
		this.Controls.SetChildIndex(this.lblOptionalStage, 0);
		this.Controls.SetChildIndex(this.Description, 0);
		this.Controls.SetChildIndex(this.gearRatioEditor, 0);
		this.Controls.SetChildIndex(this._gearLabel, 0);
		this.Controls.SetChildIndex(this._ratioLabel, 0);
		((System.ComponentModel.ISupportInitialize)(this.numericUpDownGearCount)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this._bindingSource)).EndInit();
		this.tableLayoutPanel1.ResumeLayout(false);
		this.tableLayoutPanel1.PerformLayout();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void OnDisposed(object sender, EventArgs e)
	{
		// Does the same detaching as the Model setter, then drops the reference to the view model.
		if (_viewModel != null)
		{
			_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			_viewModel.GearRatios.CollectionChanged -= OnViewModelGearRatiosCollectionChanged;
			_viewModel = null;
		}
	}
}
