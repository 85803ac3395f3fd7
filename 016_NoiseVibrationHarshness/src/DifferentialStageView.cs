/*
 * Wizard step that edits transmission ratios through a view model bound to the designer's binding
 * source, and skips itself when the view model says the stage is inactive. The ViewModel setter
 * moves the binding source and the PropertyChanged subscription together. The Disposed handler
 * detaches that subscription so the view model stops calling into a disposed control.
 */
using System;
using System.ComponentModel;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using TSWizards;
using INotifyPropertyChanged = System.ComponentModel.INotifyPropertyChanged;
using NoiseVibrationHarshness.Tach;
using Microsoft.Extensions.DependencyInjection;

internal partial class DifferentialStageView : BaseStepNoHelp, ITachInputSelector
{
	/// <summary>
	/// GetRequiredService throws if no TransmissionRatiosViewModel is registered with the
	/// container.
	/// </summary>
	public DifferentialStageView(IServiceProvider serviceProvider) : this(serviceProvider.GetRequiredService<TransmissionRatiosViewModel>())
	{
	}
	public DifferentialStageView(TransmissionRatiosViewModel viewModel)
	{
		InitializeComponent();
		// This must follow InitializeComponent, because the setter writes to bindingSource1, which
		// is created there.
		ViewModel = viewModel;
		Disposed += OnDisposed;
	}
	public TransmissionRatiosViewModel ViewModel
	{
		private get { return _viewModel; }
		set
		{
			// Unsubscribing first stops a replaced view model from still toggling this view's
			// controls.
			if (_viewModel != null)
			{
				_viewModel.PropertyChanged -= OnPropertyChanged;
			}
			_viewModel = value;
			bindingSource1.DataSource = value;

			if (value != null)
			{
				value.PropertyChanged += OnPropertyChanged;
			}
		}
	}

	/// <summary>
	/// A view model must already be set, or this assignment throws NullReferenceException.
	/// </summary>
	public void SetInputType(TachInputTypes tachType)
	{
		ViewModel.TachInput = tachType;
	}

	protected override void OnShowStep(ShowStepEventArgs eventArgs)
	{
		base.OnShowStep(eventArgs);
		//If this stage is not active, skip this step.
		if (!ViewModel.StageIsActive)
		{
			// The wizard keeps going in the user's direction, so the step is skipped both ways
			// without bouncing back.
			if (eventArgs.Direction == BaseWizard.StepDirection.Forward)
			{
				Wizard.MoveNext();
			}
			else
			{
				Wizard.MoveBack();
			}
		}
	}
	private void OnPropertyChanged(object sender, PropertyChangedEventArgs e)
	{
		if (e.PropertyName == nameof(ViewModel.FinalDriveRatiosEnabled))
		{
			// Only these two property names change visibility, and every other notification is
			// ignored.
			lblFinalDriveRatio.Visible = lbl1sto4th.Visible = lbl5thto6th.Visible = _finalDriveRatio1to4.Visible = _finalDriveRatio5to6.Visible = ViewModel.FinalDriveRatiosEnabled;
		}
		else if(e.PropertyName == nameof(ViewModel.DifferentialRatioEnabled))
		{
			lblRearDiffRatio.Visible = ViewModel.DifferentialRatioEnabled;
		}
	}

	#region IDisposable Overrides
	protected override void Dispose(bool disposing)
	{
		//This needs to be here to be sure to clean up the View's resources.
		if(disposing)
		{
			if(components != null)
			{
				components.Dispose();
			}
		}

		base.Dispose(disposing);
	}
	#endregion

	#region Private Methods
	private void OnDisposed(object sender, EventArgs args)
	{
		if(_viewModel != null)
		{
			_viewModel.PropertyChanged -= OnPropertyChanged;
			_viewModel = null;
		}

	}

	#endregion

}
