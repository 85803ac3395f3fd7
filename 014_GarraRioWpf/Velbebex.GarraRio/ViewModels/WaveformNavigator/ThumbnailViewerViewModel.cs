using System;
using System.Linq;
using System.Reactive.Concurrency;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.Collections;
using Velbebex.Common.Types.Drawing;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.WaveformNavigator
{
    /// <summary>
    /// The waveform navigator: a thumbnail of each buffer of the capture shown (captured on the scope or
    /// loaded from a file), oldest first. Pressing a thumbnail shows its buffer; the buffer shown is marked.
    /// The thumbnails fill the panel's rows column by column, scrolled to <see cref="XOffset"/>.
    /// </summary>
    public sealed partial class ThumbnailViewerViewModel : ViewModelBase
    {
        private readonly IScheduler _scheduler;
        private Size _thumbnailMatrixDimensions = new Size(1, 1);
        private int _xOffset;
        private double _requestedRatio;
        private WaveformItem _waveform;

        /// <summary>The navigator of the scope model the program started, updated on the main thread.</summary>
        public ThumbnailViewerViewModel(ScopeModel model)
            : this(model, VelbebexIoC.Default.Resolve<ISynchronizer>().MainScheduler)
        {
        }

        internal ThumbnailViewerViewModel(ScopeModel model, IScheduler scheduler)
        {
            Model = model;
            _scheduler = scheduler;
            RatioChangeRequest = new RelayCommand<double>(ratio => RequestedRatio = ratio);
            EventHandler waveformChanged = (sender, e) => _scheduler.Schedule(Synchronise);
            EventHandler selectionChanged = (sender, e) => _scheduler.Schedule(UpdateSelection);
            model.WaveformChanged += waveformChanged;
            model.SelectedBufferChanged += selectionChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() =>
            {
                model.WaveformChanged -= waveformChanged;
                model.SelectedBufferChanged -= selectionChanged;
            }));
            Synchronise();
        }

        public ScopeModel Model { get; }

        /// <summary>A thumbnail a buffer of the capture, oldest first.</summary>
        /// <remarks>The view model tells its changes on the main thread already, so the collection needs no synchronizer.</remarks>
        public SynchronizedObservableCollection<WaveformNavigatorThumbnailViewModel> Buffers { get; } = new SynchronizedObservableCollection<WaveformNavigatorThumbnailViewModel>();

        public int TotalBufferNumber => Buffers.Count;

        /// <summary>The buffer shown (0 the oldest); setting it shows another. -1 without a capture.</summary>
        public int SelectedBufferIndex
        {
            get => Model.SelectedBufferIndex;
            set => Model.SelectedBufferIndex = value;
        }

        /// <summary>True while the scope captures: the navigator then follows the newest buffer.</summary>
        public bool IsRunning => Model.State == DeviceInstanceState.Running;

        /// <summary>How many thumbnails the panel shows across and down, as the view measures it.</summary>
        public Size ThumbnailMatrixDimensions
        {
            get => _thumbnailMatrixDimensions;
            set
            {
                if (SetProperty(ref _thumbnailMatrixDimensions, value))
                    Layout();
            }
        }

        /// <summary>The index of the first thumbnail in the panel's first column shown.</summary>
        public int XOffset
        {
            get => _xOffset;
            set
            {
                if (SetProperty(ref _xOffset, Math.Max(0, value)))
                    Layout();
            }
        }

        /// <summary>The share of its viewport the navigator last asked for, to fit its thumbnails.</summary>
        public double RequestedRatio
        {
            get => _requestedRatio;
            private set => SetProperty(ref _requestedRatio, value);
        }

        /// <summary>The view asks for a share of its viewport (a number from 0 to 1).</summary>
        public ICommand RatioChangeRequest { get; }

        /// <summary>Rows the thumbnails fill, at least one.</summary>
        private int Rows => Math.Max(1, ThumbnailMatrixDimensions.Height);

        internal void Select(WaveformNavigatorThumbnailViewModel thumbnail) => SelectedBufferIndex = thumbnail.BufferIndex;

        /// <summary>
        /// Brings the thumbnails in line with the capture: a new capture gets new ones; the same capture keeps
        /// them, each taking the buffer now at its place (the oldest gives way once the buffers are full).
        /// </summary>
        private void Synchronise()
        {
            if (IsDisposed)
                return;
            var waveform = Model.Waveform;
            if (waveform != _waveform)
            {
                foreach (var thumbnail in Buffers)
                    thumbnail.Dispose();
                Buffers.Clear();
                _waveform = waveform;
            }

            var count = waveform?.Buffers.Count ?? 0;
            while (Buffers.Count > count)
            {
                Buffers[Buffers.Count - 1].Dispose();
                Buffers.RemoveAt(Buffers.Count - 1);
            }

            for (var i = 0; i < count; i++)
            {
                if (i == Buffers.Count)
                    Buffers.Add(new WaveformNavigatorThumbnailViewModel(this, i));
                Buffers[i].SetBuffer(waveform.Buffers[i], count);
            }

            RaisePropertyChanged(nameof(TotalBufferNumber));
            RaisePropertyChanged(nameof(IsRunning));
            Layout();
            UpdateSelection();
        }

        private void UpdateSelection()
        {
            if (IsDisposed)
                return;
            var selected = SelectedBufferIndex;
            foreach (var thumbnail in Buffers)
                thumbnail.IsSelected = thumbnail.BufferIndex == selected;
            RaisePropertyChanged(nameof(SelectedBufferIndex));
        }

        /// <summary>Places each thumbnail in its cell: column by column down the rows, from the first shown.</summary>
        private void Layout()
        {
            var rows = Rows;
            var firstColumn = XOffset / rows;
            foreach (var thumbnail in Buffers)
                thumbnail.Position = new Point(thumbnail.BufferIndex / rows - firstColumn, thumbnail.BufferIndex % rows);
        }

        /// <inheritdoc />
        protected override void Dispose(bool disposing)
        {
            foreach (var thumbnail in Buffers.ToList())
                thumbnail.Dispose();
        }
    }
}
