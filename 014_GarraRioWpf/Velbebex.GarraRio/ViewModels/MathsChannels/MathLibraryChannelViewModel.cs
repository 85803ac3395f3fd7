using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.MathsChannels;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MathsChannels
{
    /// <summary>
    /// A maths channel in the panel's lists (the library's or the user's): turned on and off, opened in the
    /// editor, shown scaled and offset in its range.
    /// </summary>
    public sealed partial class MathLibraryChannelViewModel : ViewModelBase
    {
        private bool? _active = false;
        private double _scale = 1;
        private double _offset;

        internal MathLibraryChannelViewModel(MathsChannelsViewModel owner, MathsChannel channel, bool isLibrary)
        {
            Channel = channel;
            IsLibrary = isLibrary;
            EditCommand = new RelayCommand(() => owner.Edit(this));
            RemoveCommand = new RelayCommand(() => owner.Remove(this), () => !IsLibrary);
            PropertyChanged += (sender, e) => owner.OnChanged();
        }

        public MathsChannel Channel { get; }

        public string Name => Channel.Name;

        public string Formula => Channel.Formula;

        public string Unit => Channel.Unit;

        /// <summary>Whether it is one of the library's ready-made channels (which cannot be removed).</summary>
        public bool IsLibrary { get; }

        /// <summary>Whether the channel is computed and shown.</summary>
        public bool? Active
        {
            get => _active;
            set => SetProperty(ref _active, value);
        }

        /// <summary>Multiplies each value shown.</summary>
        public double Scale
        {
            get => _scale;
            set => SetProperty(ref _scale, value);
        }

        /// <summary>Added to each value shown, once scaled.</summary>
        public double Offset
        {
            get => _offset;
            set => SetProperty(ref _offset, value);
        }

        /// <summary>Whether the view takes the range from the values (else from the two limits below).</summary>
        public bool AutoRange { get; set; } = true;

        public double RangeMinimum { get; set; } = -5;

        public double RangeMaximum { get; set; } = 5;

        /// <summary>Opens the editor on the channel (on a copy, for the library's).</summary>
        public ICommand EditCommand { get; }

        public ICommand RemoveCommand { get; }

        /// <summary>
        /// The values a graph spans, bottom to top: the range set, or (automatic) the largest size of
        /// <paramref name="values"/> either side of zero.
        /// </summary>
        public (double Minimum, double Maximum) RangeOver(IEnumerable<double> values)
        {
            if (!AutoRange)
                return (RangeMinimum, RangeMaximum);
            var largest = values.Select(Math.Abs).DefaultIfEmpty().Max();
            return largest > 0 ? (-largest, largest) : (-1, 1);
        }

        /// <summary>The channel's values on <paramref name="buffer"/>, scaled and offset.</summary>
        public ChannelSamples Compute(WaveformBuffer buffer)
        {
            var computed = Channel.Compute(buffer);
            return new ChannelSamples(computed.Name, computed.Unit, computed.Samples.Select(value => value * Scale + Offset).ToArray());
        }
    }
}
