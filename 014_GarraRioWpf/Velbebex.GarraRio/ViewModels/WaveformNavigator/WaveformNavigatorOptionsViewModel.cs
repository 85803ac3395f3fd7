using System;
using Velbebex.Common;
using Velbebex.Common.Types.Ranges;
using Velbebex.GarraRio;
using Velbebex.MVVM.Base;
using EngineeringNumber = Velbebex.Common.Types.Engineering.EngineeringNumber;
using IRange = Velbebex.Common.Types.Engineering.IRange<Velbebex.Common.Types.Engineering.EngineeringNumber>;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The waveform navigator as the buffers toolbar opens it: the thumbnails of the capture's buffers, the
    /// most buffers a capture keeps, and the thumbnails' size.
    /// </summary>
    public sealed partial class WaveformNavigatorOptionsViewModel : ViewModelBase
    {
        /// <summary>The most buffers a capture may keep.</summary>
        public const int MaxBufferCount = 10000;

        private static readonly EngineeringUnit Buffers = new EngineeringUnit("", "Buffers", false);

        private readonly ScopeModel _model;

        public WaveformNavigatorOptionsViewModel(ScopeModel model)
            : this(model, new ThumbnailViewerViewModel(model))
        {
        }

        internal WaveformNavigatorOptionsViewModel(ScopeModel model, ThumbnailViewerViewModel navigator)
        {
            _model = model;
            Navigator = ShouldDispose(navigator);
        }

        public ThumbnailViewerViewModel Navigator { get; }

        /// <summary>The most buffers a capture keeps (the timebase's buffer count), from 1 to <see cref="MaxBufferCount"/>.</summary>
        public EngineeringNumber MaxBuffers
        {
            get => new EngineeringNumber(_model.Timebase.BufferCount, Buffers);
            set
            {
                if (value == null || float.IsNaN(value.Value))
                    return;
                _model.Timebase.BufferCount = (int)Math.Max(1, Math.Min(MaxBufferCount, Math.Round(value.Value)));
                RaisePropertyChanged();
            }
        }

        public IRange MaxBuffersRange { get; } = new Range<EngineeringNumber>(new EngineeringNumber(1, Buffers), new EngineeringNumber(MaxBufferCount, Buffers));
    }
}
