using System.Collections.Generic;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs.ChannelSetup;
using Velbebex.ViewModels.Dialogs.GuidedFlow;

namespace Velbebex.ViewModels.SetupWizard.TestSelection
{
    /// <summary>
    /// The setup wizard's second step: how each channel will be set up for the picked test.
    /// </summary>
    public sealed partial class SetupWizardChannelSettingsViewModel : GuidedFlowStepViewModel
    {
        private readonly ScopeModel _model;
        private readonly SetupWizardSelectTestViewModel _selection;
        private IReadOnlyList<ChannelItemViewModel> _channels = new ChannelItemViewModel[0];

        public SetupWizardChannelSettingsViewModel(ScopeModel model, SetupWizardSelectTestViewModel selection)
            : base("SetupWizard_ChannelSettings")
        {
            _model = model;
            _selection = selection;
        }

        /// <summary>
        /// Each channel's setup for the test.
        /// </summary>
        public IReadOnlyList<ChannelItemViewModel> Channels
        {
            get => _channels;
            private set => SetProperty(ref _channels, value);
        }

        protected internal override void OnEntered()
        {
            Channels = _selection.SelectedTest?.ChannelItems(_model) ?? new ChannelItemViewModel[0];
        }
    }
}
