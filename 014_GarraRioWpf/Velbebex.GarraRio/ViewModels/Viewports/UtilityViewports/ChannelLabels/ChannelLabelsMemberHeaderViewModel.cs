using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ChannelLabels
{
    /// <summary>
    /// The channel-labels viewport: the label each channel that is on was set up by.
    /// </summary>
    public sealed partial class ChannelLabelsMemberHeaderViewModel
    {
        private readonly ScopeModel _model;

        public ChannelLabelsMemberHeaderViewModel(ScopeModel model)
        {
            _model = model;
        }

        /// <summary>
        /// Each channel that is on and labelled, with its label.
        /// </summary>
        public IReadOnlyList<KeyValuePair<string, string>> Labels => _model.Channels
            .Where(channel => channel.Enabled && channel.Label != null)
            .Select(channel => new KeyValuePair<string, string>(channel.Name, channel.Label))
            .ToList();
    }
}
