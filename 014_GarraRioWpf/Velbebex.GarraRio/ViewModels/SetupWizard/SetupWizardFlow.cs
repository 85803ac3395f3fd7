using System;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.InteractiveTest;
using Velbebex.ViewModels.SetupWizard.TestSelection;
using Velbebex.ViewModels.SetupWizard.Warnings;

namespace Velbebex.ViewModels.SetupWizard
{
    /// <summary>
    /// The setup wizard, a guided flow in the lightbox: pick a test, see each channel's setup for it, see what
    /// it changes. Finish sets the scope up for the test (channels, timebase, trigger) and starts its guided
    /// steps.
    /// </summary>
    public static partial class SetupWizardFlow
    {
        /// <param name="testStarted">Gets the test set up, for the interactive-test viewport.</param>
        public static TabbedLightboxViewModel Create(ScopeModel model, Action<InteractiveTestViewModel> testStarted)
        {
            var selection = new SetupWizardSelectTestViewModel(TestSetups.Tests);
            var channels = new SetupWizardChannelSettingsViewModel(model, selection);
            var warnings = new SetupWizardWarningsViewModel(model, channels);
            return new TabbedLightboxViewModel("SetupWizard_Title", new GuidedFlowStepViewModel[] { selection, channels, warnings }, () =>
            {
                ChannelSetupViewModel.Apply(model, channels.Channels);
                selection.SelectedTest.ApplyTimebaseAndTrigger(model);
                testStarted?.Invoke(new InteractiveTestViewModel(selection.SelectedTest.Type));
            });
        }
    }
}
