using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.MathsChannels;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// The maths channels: the library's (ready-made formulas) and the user's, written in the editor; those that
    /// are on are computed on each buffer as channels of their own.
    /// </summary>
    public sealed partial class MathsChannelsViewModel : ViewModelBase
    {
        private MathsChannelEditViewModel _editor;

        public MathsChannelsViewModel()
        {
            Library = new ReadOnlyCollection<MathLibraryChannelViewModel>(new[] { "A+B", "A-B", "A*B", "-A", "-B" }
                .Select(formula => new MathLibraryChannelViewModel(this, new MathsChannel(formula, formula, "V"), true)).ToList());
            NewChannelCommand = new RelayCommand(() => Editor = new MathsChannelEditViewModel(this, null));
            Channels.CollectionChanged += (sender, e) => OnChanged();
        }

        /// <summary>Raised when a channel is added, replaced or removed, turned on or off, scaled or offset.</summary>
        public event EventHandler Changed;

        /// <summary>The ready-made channels, each off until the user turns it on.</summary>
        public IReadOnlyList<MathLibraryChannelViewModel> Library { get; }

        /// <summary>The user's channels.</summary>
        public ObservableCollection<MathLibraryChannelViewModel> Channels { get; } = new ObservableCollection<MathLibraryChannelViewModel>();

        /// <summary>The editor open on a new channel or one of the user's; null while none is.</summary>
        public MathsChannelEditViewModel Editor
        {
            get => _editor;
            internal set => SetProperty(ref _editor, value);
        }

        /// <summary>Opens the editor on a new channel.</summary>
        public ICommand NewChannelCommand { get; }

        /// <summary>
        /// The channels that are on, each with its values computed on <paramref name="buffer"/>; one that reads a
        /// channel the buffer lacks is left out.
        /// </summary>
        public IReadOnlyList<(MathLibraryChannelViewModel Channel, ChannelSamples Samples)> Compute(WaveformBuffer buffer)
        {
            return Library.Concat(Channels)
                .Where(channel => channel.Active == true && channel.Channel.Inputs.All(input => buffer.Channels.Any(c => c.Name == input)))
                .Select(channel => (channel, channel.Compute(buffer))).ToList();
        }

        internal void OnChanged() => Changed?.Invoke(this, EventArgs.Empty);

        internal void Edit(MathLibraryChannelViewModel channel)
        {
            Editor = channel.IsLibrary ? new MathsChannelEditViewModel(this, null) { InitialFormula = channel.Formula } : new MathsChannelEditViewModel(this, channel);
        }

        /// <summary>Puts the editor's channel in place of the one edited, or adds it, on.</summary>
        internal void Apply(MathLibraryChannelViewModel edited, MathsChannel channel, MathsChannelEditViewModel editor)
        {
            var item = new MathLibraryChannelViewModel(this, channel, false)
            {
                Active = true,
                RangeMinimum = editor.RangeMinimum,
                RangeMaximum = editor.RangeMaximum,
                AutoRange = editor.AutoRange
            };
            var index = edited == null ? -1 : Channels.IndexOf(edited);
            if (index < 0)
                Channels.Add(item);
            else
                Channels[index] = item;
            Editor = null;
        }

        internal void Remove(MathLibraryChannelViewModel channel)
        {
            if (Channels.Remove(channel))
                channel.Dispose();
        }
    }

    /// <summary>
    /// The maths channels' entry in the properties sheet.
    /// </summary>
    public sealed partial class MathsChannelGroupViewModel : PanelGroupViewModelBase
    {
        internal MathsChannelGroupViewModel(ICommand showPanel)
            : base(showPanel)
        {
        }

        public override string TitleResourceId => "MathsChannels_Title";
    }
}
