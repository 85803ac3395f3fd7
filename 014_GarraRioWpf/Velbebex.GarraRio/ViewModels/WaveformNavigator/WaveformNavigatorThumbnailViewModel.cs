using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Drawing;
using Velbebex.Common.Types.Drawing.Interfaces;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Graph;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// One thumbnail of the waveform navigator: a buffer of the capture in small, drawn at the size its view
    /// asks for; pressing it shows the buffer.
    /// </summary>
    public sealed partial class WaveformNavigatorThumbnailViewModel : ViewModelBase
    {
        private readonly ThumbnailViewerViewModel _viewer;
        private WaveformBuffer _buffer;
        private Size _size;
        private IImage _image;
        private bool _isSelected;
        private Point _position;
        private string _bufferTitle;

        internal WaveformNavigatorThumbnailViewModel(ThumbnailViewerViewModel viewer, int bufferIndex)
        {
            _viewer = viewer;
            BufferIndex = bufferIndex;
            Select = new RelayCommand(() => viewer.Select(this));
        }

        /// <summary>The buffer's place in the capture, 0 the oldest.</summary>
        public int BufferIndex { get; }

        public WaveformBuffer Buffer => _buffer;

        /// <summary>The buffer's number as the navigator labels it: "3 of 32".</summary>
        public string BufferTitle
        {
            get => _bufferTitle;
            private set => SetProperty(ref _bufferTitle, value);
        }

        /// <summary>True for the buffer shown.</summary>
        public bool IsSelected
        {
            get => _isSelected;
            internal set => SetProperty(ref _isSelected, value);
        }

        /// <summary>The thumbnail's cell in the panel: column (from the first shown) and row.</summary>
        public Point Position
        {
            get => _position;
            internal set => SetProperty(ref _position, value);
        }

        /// <summary>The thumbnail's size in device pixels; setting it draws the thumbnail at that size.</summary>
        public Size Size
        {
            get => _size;
            set
            {
                _size = value;
                Redraw();
            }
        }

        /// <summary>The thumbnail last drawn.</summary>
        public IImage Image
        {
            get => _image;
            private set => SetProperty(ref _image, value);
        }

        /// <summary>Shows this thumbnail's buffer.</summary>
        public ICommand Select { get; }

        internal void SetBuffer(WaveformBuffer buffer, int count)
        {
            BufferTitle = (BufferIndex + 1) + " of " + count;
            if (buffer == _buffer)
                return;
            _buffer = buffer;
            RaisePropertyChanged(nameof(Buffer));
            Redraw();
        }

        private void Redraw()
        {
            int width = Size.Width, height = Size.Height;
            if (IsDisposed || width < 2 || height < 2)
                return;
            var model = _viewer.Model;
            Image = GraphRenderer.RenderWhole(_buffer, _buffer?.Channels ?? new ChannelSamples[0],
                channel => model.Channels.FirstOrDefault(c => c.Name == channel)?.Range ?? 1, width, height);
        }
    }
}
