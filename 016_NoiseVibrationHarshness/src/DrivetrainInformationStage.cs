/*
 * Wizard step where the user picks a drive type by pressing one of four buttons. Each button's Tag
 * carries its TransmissionDriveType, and the shared click handler passes that tag to the view
 * model's command and then advances the wizard.
 */
using System;
using System.Windows.Forms;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Vibrations;
using TSWizards;

internal partial class DrivetrainInformationStage : BaseStepNoHelp
{
	private readonly DriveTypeViewModel _viewModel;
	public DrivetrainInformationStage(DriveTypeViewModel viewModel)
	{
		InitializeComponent();
		_viewModel = viewModel;
		btnAllWheelDrive.Tag = TransmissionDriveType.AllWheelDrive;
		btnFourWheelDrive.Tag = TransmissionDriveType.FourWheelDrive;
		btnFrontWheelDrive.Tag = TransmissionDriveType.FrontWheelDrive;
		btnRearWheelDrive.Tag = TransmissionDriveType.RearWheelDrive;
	}
	private DriveTypeViewModel ViewModel
	{
		get{ return _viewModel; }
	}
	protected override void OnShowStep(ShowStepEventArgs eventArgs)
	{
		// Next is disabled while this step shows, so a button press is the only way forward;
		// OnLeave turns it back on.
		Wizard.NextEnabled = false;
		base.OnShowStep(eventArgs);
	}
	protected override void OnLeave(EventArgs e)
	{
		Wizard.NextEnabled = true;
		base.OnLeave(e);
	}
	private void drivetrainSelectionButton_Click(object sender, EventArgs e)
	{
		if (sender is Button button)
		{
			// If the command rejects the tag, nothing happens and the wizard stays on this step.
			if (ViewModel.SetDriveTypeCommand.CanExecute(button.Tag))
			{
				ViewModel.SetDriveTypeCommand.Execute(button.Tag);
				// On a finish step the choice is stored, but the wizard does not move on.
				if (!IsFinishStep)
				{
					Wizard.MoveNext();
				}
			}
		}
	}
	#region IDisposable Overrides
	protected override void Dispose(bool disposing)
	{
		//This needs to be here to be sure to clean up the View's resources.
		if (disposing)
		{
			if (components != null)
			{
				components.Dispose();
			}
		}

		base.Dispose(disposing);
	}

	#endregion
}
