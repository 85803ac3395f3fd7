/*
 * Wizard step that hosts an engine editor whose DataContext is the supplied view model. Each time
 * it is shown, it raises MoveToTab with VehicleInfo so a subscriber can switch to that tab.
 */
using System;
using MelnoZa.Common.WizardSteps;
using NoiseVibrationHarshness.Gui;
using TSWizards;
using Microsoft.Extensions.DependencyInjection;
using NoiseVibrationHarshness.ViewModels.PowertrainEditor;

internal partial class EngineInformationStageView : BaseStepNoHelp, IMoveToTabNotifier
{
	/// <summary>
	/// GetRequiredService throws when no EngineEditorViewModel is registered.
	/// </summary>
	public EngineInformationStageView(IServiceProvider serviceProvider) : this(serviceProvider.GetRequiredService<EngineEditorViewModel>())
	{
	}
	public EngineInformationStageView(EngineEditorViewModel viewModel)
	{
		InitializeComponent();
		_engineEditorView.DataContext = viewModel;
	}

	public event Action<NVHTab> MoveToTab;

	public void InvokeMoveToTabEvent(NVHTab tab)
	{
		// With no subscribers, the null-conditional call does nothing.
		MoveToTab?.Invoke(tab);
	}

	protected override void OnShowStep(ShowStepEventArgs eventArgs)
	{
		base.OnShowStep(eventArgs);

		InvokeMoveToTabEvent(NVHTab.VehicleInfo);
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
}
