using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs.GuidedFlow;
using Velbebex.ViewModels.SetupWizard.TestSelection;

namespace Velbebex.ViewModels.SetupWizard.Warnings
{
    /// <summary>
    /// The setup wizard's last step: what the setup will change that the user may not expect, i.e. the
    /// channels now on that the test turns off or gives another probe.
    /// </summary>
    public sealed partial class SetupWizardWarningsViewModel : GuidedFlowStepViewModel
    {
        private readonly ScopeModel _model;
        private readonly SetupWizardChannelSettingsViewModel _channelSettings;
        private IReadOnlyList<string> _changedChannels = new string[0];

        public SetupWizardWarningsViewModel(ScopeModel model, SetupWizardChannelSettingsViewModel channelSettings)
            : base("SetupWizard_Warnings")
        {
            _model = model;
            _channelSettings = channelSettings;
        }

        /// <summary>
        /// The names of the channels in use whose setup the test changes.
        /// </summary>
        public IReadOnlyList<string> ChangedChannels
        {
            get => _changedChannels;
            private set => SetProperty(ref _changedChannels, value);
        }

        protected internal override void OnEntered()
        {
            ChangedChannels = _channelSettings.Channels
                .Where(item =>
                {
                    var channel = _model.Channels.First(c => c.Name == item.ChannelName);
                    return channel.Enabled && (!item.Enabled || item.ProbeName != channel.ProbeName);
                })
                .Select(item => item.ChannelName)
                .ToList();
        }
    }
}
