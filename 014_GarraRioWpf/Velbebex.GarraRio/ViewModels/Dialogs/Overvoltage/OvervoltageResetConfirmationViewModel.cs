/*
 * Drives the dialog that follows an overvoltage trip. The constructor switches off every model
 * channel named as tripped. Reset turns the same channels back on; Cancel leaves them off. Either
 * command finishes and disposes the dialog once.
 */
using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.Overvoltage
{
    /// <summary>
    /// Channels whose overvoltage protection tripped are off; the user removes the overvoltage and confirms,
    /// and they come on again. Cancel leaves them off.
    /// </summary>
    public sealed partial class OvervoltageResetConfirmationViewModel : MessageViewModelBase
    {
        private readonly ScopeModel _model;

        public OvervoltageResetConfirmationViewModel(ScopeModel model, IEnumerable<string> trippedChannels)
            : base(null, Common.Types.Messaging.MessageType.Warning)
        {
            _model = model;
            // Tripped channels are matched to model channels by name. A name with no matching
            // channel is listed but changes nothing.
            Items = trippedChannels.Select(name => new ChannelOvervoltageTripItemViewModel(name)).ToList();
            // Creating the view model turns the channels off straight away, before the dialog is
            // shown.
            foreach (var channel in _model.Channels.Where(channel => Items.Any(item => item.ChannelName == channel.Name)))
            {
                channel.Enabled = false;
            }

            Reset = new RelayCommand(() => End(true));
            Cancel = new RelayCommand(() => End(false));
        }

        /// <summary>
        /// The tripped channels.
        /// </summary>
        public IReadOnlyList<ChannelOvervoltageTripItemViewModel> Items { get; }

        public ICommand Reset { get; }

        public ICommand Cancel { get; }

        private void End(bool reset)
        {
            // Guards against a second command after the dialog has finished, so channels are not
            // switched again.
            if (HasFinished)
            {
                return;
            }

            if (reset)
            {
                // Only the channels listed in Items are turned back on, not every disabled
                // channel.
                foreach (var channel in _model.Channels.Where(channel => Items.Any(item => item.ChannelName == channel.Name)))
                {
                    channel.Enabled = true;
                }
            }

            HasFinished = true;
            // HasFinished is set before Dispose, so the guard above stops any later call.
            Dispose();
        }
    }

    /// <summary>
    /// A channel whose overvoltage protection tripped.
    /// </summary>
    public sealed partial class ChannelOvervoltageTripItemViewModel
    {
        public ChannelOvervoltageTripItemViewModel(string channelName)
        {
            ChannelName = channelName;
        }

        public string ChannelName { get; }
    }
}
