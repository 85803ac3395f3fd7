using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.ReferenceWaveforms;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.ReferenceWaveforms
{
    /// <summary>
    /// The reference waveforms of the capture the scope shows: the add section copies a channel of its latest
    /// buffer; the manage section lists them (ReferenceWaveformManageSectionView takes this view model too). The
    /// capture keeps them and its .pssx file holds them; a file loaded brings its own.
    /// </summary>
    public sealed partial class ReferenceWaveformAddSectionViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;

        public ReferenceWaveformAddSectionViewModel(DeviceController controller)
        {
            _controller = controller;
            Sources = controller.ScopeModel.Channels.Select(settings => settings.Name).Select(channel => new ReferenceWaveformDataSourceViewModel(this, channel)).ToList();
            controller.ScopeModel.WaveformChanged += (sender, e) => AreaSynchronizer.OnMainThread(() =>
            {
                Reload();
                foreach (var source in Sources)
                    ((IRelayCommand)source.AddCommand).NotifyCanExecuteChanged();
            });
            References.CollectionChanged += (sender, e) => OnChanged();
        }

        /// <summary>Raised when a reference is added or removed, or one's name, visibility, scale, offset or delay changes.</summary>
        public event EventHandler Changed;

        /// <summary>The channels a reference can be copied from.</summary>
        public IReadOnlyList<ReferenceWaveformDataSourceViewModel> Sources { get; }

        public ObservableCollection<ReferenceWaveformViewModel> References { get; } = new ObservableCollection<ReferenceWaveformViewModel>();

        private WaveformBuffer LatestBuffer => _controller.ScopeModel.Waveform?.LatestBuffer;

        internal bool CanAdd(string channel) => LatestBuffer?.Channels.Any(c => c.Name == channel) ?? false;

        /// <summary>
        /// Copies <paramref name="channel"/> of the latest buffer as a reference waveform, shown; null when the
        /// capture lacks the channel.
        /// </summary>
        public ReferenceWaveformViewModel Add(string channel)
        {
            if (!CanAdd(channel))
                return null;
            var references = _controller.ScopeModel.Waveform.References;
            var reference = ReferenceWaveform.FromChannel(channel + " ref " + (references.Count(r => r.Source == channel) + 1), LatestBuffer, channel);
            references.Add(reference);
            var item = new ReferenceWaveformViewModel(this, reference);
            References.Add(item);
            return item;
        }

        public void Remove(ReferenceWaveformViewModel reference)
        {
            _controller.ScopeModel.Waveform?.References.Remove(reference.Reference);
            if (References.Remove(reference))
                reference.Dispose();
        }

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        /// <summary>Lists the references of the capture the scope shows, unless the list holds them already.</summary>
        public void Reload()
        {
            var references = _controller.ScopeModel.Waveform?.References ?? new List<ReferenceWaveform>();
            if (references.SequenceEqual(References.Select(item => item.Reference)))
                return;
            foreach (var item in References)
                item.Dispose();
            References.Clear();
            foreach (var reference in references)
                References.Add(new ReferenceWaveformViewModel(this, reference));
        }
    }
}
