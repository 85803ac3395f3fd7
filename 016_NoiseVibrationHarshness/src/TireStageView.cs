/*
 * Wizard step that edits front and rear tires through two TireEditorView controls backed by a
 * TireLinkViewModel. A checkbox mirrors the model's IsLinked flag, and while it is set the rear
 * editor is read-only. Syncing in the view model is switched on when the step is shown and off
 * when the user leaves by Back, Next or Finish. The wizard's Next button is enabled only while
 * both tire editors report valid input.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.Views.PowertrainEditor;
using NoiseVibrationHarshness.Gui;
using TSWizards;

internal class TireStageView : BaseStepNoHelp, IMoveToTabNotifier
{
	private IContainer components;
	private Label label2;
	private ErrorProvider _errorProvider;
	private CheckBox _updateRearTireCheckbox;
	private Label lblPromptNext;
	private BindingSource _bindingSource;
	private TireEditorView _rearTireEditor;
	private TireEditorView _frontTireEditor;

	public event Action<NVHTab> MoveToTab;

	public TireStageView(IServiceProvider serviceProvider)
		: this(serviceProvider.GetRequiredService<TireLinkViewModel>())    // uses ViewModel
	{
	}

	public TireStageView(TireLinkViewModel viewModel)
	{
		InitializeComponent();

		// The view model is assigned before the checkbox handler is attached, so the initial
		// Checked value does not write back into the model.
		ViewModel = viewModel;

		// Attach event handlers
		_updateRearTireCheckbox.CheckedChanged += OnUpdateRearTireCheckboxCheckedChanged;
		_frontTireEditor.IsValidChanged += FrontOrRearTireEditorsIsValidChanged;
		_rearTireEditor.IsValidChanged += FrontOrRearTireEditorsIsValidChanged;

		Disposed += OnDisposed;
	}

	#region ViewModel

	private TireLinkViewModel _viewModel;
	private TireLinkViewModel ViewModel
	{
		get => _viewModel;
		set
		{
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			}

			_viewModel = value;

			_bindingSource.DataSource = value;
			if (value != null)
			{
				// One value drives both controls: a linked pair checks the box and locks the rear
				// editor.
				_updateRearTireCheckbox.Checked = _rearTireEditor.ReadOnly = value.IsLinked;
				_frontTireEditor.DataContext = value.FrontEditor;
				_rearTireEditor.DataContext = value.RearEditor;
				value.PropertyChanged += OnViewModelPropertyChanged;
			}
		}
	}
	#endregion //ViewModel

	public void InvokeMoveToTabEvent(NVHTab tab)
	{
		MoveToTab?.Invoke(tab);
	}

	protected override void OnShowStep(ShowStepEventArgs args)
	{
		base.OnShowStep(args);

		ViewModel.SyncEnabled = true;
		// Showing this step asks any listener of MoveToTab to switch to the vehicle information
		// tab.
		InvokeMoveToTabEvent(NVHTab.VehicleInfo);
	}

	protected override void OnBack()
	{
		base.OnBack();
		ViewModel.SyncEnabled = false;

	}

	protected override void OnNext()
	{
		base.OnNext();
		ViewModel.SyncEnabled = false;

	}

	protected override void OnFinish()
	{
		base.OnFinish();
		ViewModel.SyncEnabled = false;
	}

	private void FrontOrRearTireEditorsIsValidChanged(object sender, EventArgs e)
	{
		// Validity changes can arrive before the step is hosted in a wizard, so a missing Wizard
		// is ignored.
		if (Wizard != null)
			Wizard.NextEnabled = _frontTireEditor.IsValid && _rearTireEditor.IsValid;
	}

	private void OnUpdateRearTireCheckboxCheckedChanged(object sender, EventArgs e)
	{
		ViewModel.IsLinked = _updateRearTireCheckbox.Checked;
	}

	private void OnViewModelPropertyChanged(object sender, System.ComponentModel.PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(TireLinkViewModel.IsLinked))
		{
			// Setting Checked raises CheckedChanged, which writes the same IsLinked value back to
			// the model.
			_updateRearTireCheckbox.Checked = ViewModel.IsLinked;
			_rearTireEditor.ReadOnly = ViewModel.IsLinked;
		}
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
		System.ComponentModel.ComponentResourceManager resources = new System.ComponentModel.ComponentResourceManager(typeof(TireStageView));
		this._errorProvider = new System.Windows.Forms.ErrorProvider(this.components);
		this.label2 = new System.Windows.Forms.Label();
		this._updateRearTireCheckbox = new System.Windows.Forms.CheckBox();
		this.lblPromptNext = new System.Windows.Forms.Label();
		this._rearTireEditor = new NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView();
		this._bindingSource = new System.Windows.Forms.BindingSource(this.components);
		this._frontTireEditor = new NoiseVibrationHarshness.Views.PowertrainEditor.TireEditorView();
		((System.ComponentModel.ISupportInitialize)(this._errorProvider)).BeginInit();
		((System.ComponentModel.ISupportInitialize)(this._bindingSource)).BeginInit();
		this.SuspendLayout();
		// 
		// Description
		// 
		resources.ApplyResources(this.Description, "Description");
		// 
		// _errorProvider
		// 
		this._errorProvider.ContainerControl = this;
		// 
		// label2
		// 
		resources.ApplyResources(this.label2, "label2");
		this.label2.Name = "label2";
		// 
		// _updateRearTireCheckbox
		// 
		resources.ApplyResources(this._updateRearTireCheckbox, "cbxUpdateRear");
		this._updateRearTireCheckbox.Name = "cbxUpdateRear";
		this._updateRearTireCheckbox.UseVisualStyleBackColor = true;
		// 
		// lblPromptNext
		// 
		resources.ApplyResources(this.lblPromptNext, "lblPromptNext");
		this.lblPromptNext.Name = "lblPromptNext";
		// 
		// _rearTireEditor
		// 
		this._rearTireEditor.BackColor = System.Drawing.Color.Transparent;
		this._rearTireEditor.IsRear = true;
		resources.ApplyResources(this._rearTireEditor, "rearTireEditorView");
		this._rearTireEditor.Name = "rearTireEditorView";
		this._rearTireEditor.ReadOnly = false;
		this._rearTireEditor.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		// 
		// _bindingSource
		// 
		this._bindingSource.DataSource = typeof(TireLinkViewModel);
		// 
		// _frontTireEditor
		// 
		this._frontTireEditor.BackColor = System.Drawing.Color.Transparent;
		this._frontTireEditor.IsRear = false;
		resources.ApplyResources(this._frontTireEditor, "frontTireEditorView");
		this._frontTireEditor.Name = "frontTireEditorView";
		this._frontTireEditor.ReadOnly = false;
		this._frontTireEditor.TextAlign = System.Drawing.ContentAlignment.BottomLeft;
		// 
		// TireStageView
		// 
		this.Controls.Add(this._rearTireEditor);
		this.Controls.Add(this._frontTireEditor);
		this.Controls.Add(this.lblPromptNext);
		this.Controls.Add(this._updateRearTireCheckbox);
		this.Controls.Add(this.label2);
		this.Name = "TireStageView";
		resources.ApplyResources(this, "$this");
		this.Controls.SetChildIndex(this.label2, 0);
		this.Controls.SetChildIndex(this._updateRearTireCheckbox, 0);
		this.Controls.SetChildIndex(this.lblPromptNext, 0);
		this.Controls.SetChildIndex(this.Description, 0);
		this.Controls.SetChildIndex(this._frontTireEditor, 0);
		this.Controls.SetChildIndex(this._rearTireEditor, 0);
		((System.ComponentModel.ISupportInitialize)(this._errorProvider)).EndInit();
		((System.ComponentModel.ISupportInitialize)(this._bindingSource)).EndInit();
		this.ResumeLayout(false);
		this.PerformLayout();
	}

	private void OnDisposed(object sender, EventArgs e)
	{
		// Detaches from the view model on disposal so it no longer holds this view through its
		// PropertyChanged event.
		if (_viewModel != null)
		{
			_viewModel.PropertyChanged -= OnViewModelPropertyChanged;
			_viewModel = null;
		}
	}
}
