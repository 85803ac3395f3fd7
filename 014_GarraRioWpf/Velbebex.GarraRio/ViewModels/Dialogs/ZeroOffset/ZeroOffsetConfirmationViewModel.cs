using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.Linq;
using System.Threading;
using System.Threading.Tasks;
using System.Windows.Input;
using Velbebex.Common.Types.Messaging;
using Velbebex.GarraRio;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Dialogs.ZeroOffset
{
    /// <summary>
    /// Asks the user to take the signals off the channels that are on, then measures what each channel reads
    /// with no signal (one capture, untriggered) and sets its offset to cancel it: the capture reads with the
    /// offset then set, so the new offset is that one less the capture's mean. The dialog finishes when the
    /// measurement ends or the user cancels; <see cref="Results"/> then holds what was set.
    /// </summary>
    public sealed partial class ZeroOffsetConfirmationViewModel : MessageViewModelBase
    {
        private readonly DeviceController _controller;

        public ZeroOffsetConfirmationViewModel(DeviceController controller)
            : base(null, MessageType.Information)
        {
            _controller = controller;
            Continue = new RelayCommand(() => Run());
            Cancel = new RelayCommand(() => HasFinished = true);
        }

        public ICommand Continue { get; }

        public ICommand Cancel { get; }

        /// <summary>
        /// Each channel zeroed, with the offset it had and the one it has now; null until the measurement ends.
        /// </summary>
        public IReadOnlyList<ZeroOffsetResult> Results { get; private set; }

        /// <summary>
        /// The error that stopped the measurement; null when there was none.
        /// </summary>
        public Exception Error { get; private set; }

        /// <summary>
        /// Measures in the background; the dialog finishes when it ends.
        /// </summary>
        public Task Run()
        {
            var scheduler = SynchronizationContext.Current == null ? TaskScheduler.Default : TaskScheduler.FromCurrentSynchronizationContext();
            return Task.Run(Measure).ContinueWith(done =>
            {
                Error = done.Exception?.GetBaseException();
                Results = done.Status == TaskStatus.RanToCompletion ? done.Result : null;
                HasFinished = true;
            }, scheduler);
        }

        private IReadOnlyList<ZeroOffsetResult> Measure()
        {
            var model = _controller.ScopeModel;
            var source = model.Trigger.Source;
            model.Trigger.Source = null;
            try
            {
                var buffer = _controller.Capture(TimeSpan.FromSeconds(10));
                var results = new List<ZeroOffsetResult>();
                foreach (var samples in buffer.Channels)
                {
                    var channel = model.Channels.First(c => c.Name == samples.Name);
                    var previous = channel.Offset;
                    channel.Offset = previous - samples.Samples.Average();
                    results.Add(new ZeroOffsetResult(channel.Name, previous, channel.Offset));
                }

                return results;
            }
            finally
            {
                model.Trigger.Source = source;
            }
        }
    }

    /// <summary>
    /// A channel's offset before and after zeroing, in its probe's unit.
    /// </summary>
    public sealed class ZeroOffsetResult
    {
        public ZeroOffsetResult(string channelName, double previousOffset, double offset)
        {
            ChannelName = channelName;
            PreviousOffset = previousOffset;
            Offset = offset;
        }

        public string ChannelName { get; }

        public double PreviousOffset { get; }

        public double Offset { get; }
    }
}
