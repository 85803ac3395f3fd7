using System;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.Common.Types.Drawing;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.Viewports.UtilityViewports.ViewChannel
{
    /// <summary>
    /// The channels a graph shows: a toggle a channel of the scope, on while the graph draws it. A channel the
    /// scope has turned off cannot be drawn, so its toggle is unavailable.
    /// </summary>
    public sealed partial class ViewChannelViewModel : ViewModelBase
    {
        public ViewChannelViewModel(GraphViewModel graph)
        {
            Graph = graph;
            foreach (var channel in graph.Model.Channels)
                Channels.Add(new DataSourceToggleItemViewModel(this, channel.Name, GraphRenderer.ChannelColour(channel.Name)));
            EventHandler changed = (sender, e) => Refresh();
            graph.ShownChannelsChanged += changed;
            graph.Model.WaveformChanged += changed;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                graph.ShownChannelsChanged -= changed;
                graph.Model.WaveformChanged -= changed;
            }));
            Refresh();
        }

        public GraphViewModel Graph { get; }

        /// <summary>The title over the toggles.</summary>
        public string Title => Velbebex.MVVM.Resources.Localizer.Text("ViewChannel_Title");

        public ObservableCollection<DataSourceToggleItemViewModel> Channels { get; } = new ObservableCollection<DataSourceToggleItemViewModel>();

        /// <summary>Reads each toggle again from the graph and the scope's channels.</summary>
        internal void Refresh()
        {
            foreach (var toggle in Channels)
            {
                toggle.IsAvailable = Graph.Model.Channels.First(channel => channel.Name == toggle.Name).Enabled
                    || Graph.Buffer?.Channels.Any(channel => channel.Name == toggle.Name) == true;
                toggle.Refresh();
            }
        }
    }

    /// <summary>One channel's toggle: on while the graph shows the channel.</summary>
    public sealed partial class DataSourceToggleItemViewModel : ViewModelBase
    {
        private readonly ViewChannelViewModel _owner;
        private bool _isAvailable;

        internal DataSourceToggleItemViewModel(ViewChannelViewModel owner, string name, Color colour)
        {
            _owner = owner;
            Name = name;
            Colour = colour;
        }

        public string Name { get; }

        /// <summary>The channel's colour on the graph.</summary>
        public Color Colour { get; }

        /// <summary>True while the graph shows the channel; setting it shows or hides it there.</summary>
        public bool IsChecked
        {
            get => _owner.Graph.IsChannelShown(Name);
            set => _owner.Graph.SetChannelShown(Name, value);
        }

        /// <summary>True while the scope has the channel on (or the capture shown holds it).</summary>
        public bool IsAvailable
        {
            get => _isAvailable;
            internal set => SetProperty(ref _isAvailable, value);
        }

        internal void Refresh() => RaisePropertyChanged(nameof(IsChecked));
    }
}
