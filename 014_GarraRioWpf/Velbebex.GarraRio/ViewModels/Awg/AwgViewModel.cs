using System;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.File;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.Awg;
using Velbebex.GarraRio.Reactive.Awg.Enumerated;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Awg.OptionsPanel.BitStream;
using Velbebex.ViewModels.Awg.ZoomOverview;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.SignalGenerator;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Awg
{
    /// <summary>
    /// The arbitrary waveform editor: the waveform, its graph and zoom overview, the tool bar (apply to the
    /// generator, clear, import and export, undo and redo, draw or pan), and the options panels: standard
    /// shapes, edits, bit streams, and a channel of the capture. Applying gives the signal generator the
    /// waveform, at the editor's frequency, and sends it to the device.
    /// </summary>
    public sealed partial class AwgViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;
        private readonly SignalGeneratorOptionsViewModel _generator;
        private AwgInteractionMode _interactionMode;
        private bool _zoomOverviewShowing;
        private double _frequency = 1000;
        private AwgWaveShapeType _shape;
        private int _numberOfCycles = 1;
        private double _dutyCycle = 50;
        private double _minimumWaveValue = -1;
        private double _maximumWaveValue = 1;
        private double _scale = 2;
        private double _offset = 0.5;
        private string _selectedChannel;
        private bool _betweenTimeRulers;

        public AwgViewModel(DeviceController controller, SignalGeneratorOptionsViewModel generator)
        {
            _controller = controller;
            _generator = generator;
            Waveform = new AwgWaveform();
            VisibleCount = Waveform.Count;
            Graph = ShouldDispose(new AwgGraphViewModel(this));
            ZoomOverview = ShouldDispose(new AwgZoomOverviewGraphViewModel(this));
            BinaryBitStream = ShouldDispose(new AwgBinaryBitStreamViewModel(Waveform));
            HexBitStream = ShouldDispose(new AwgHexBitStreamViewModel(Waveform));

            Apply = new RelayCommand(() => ApplyToGenerator());
            Clear = new RelayCommand(() => Waveform.Clear());
            Undo = new RelayCommand(() => Waveform.Undo(), () => Waveform.CanUndo);
            Redo = new RelayCommand(() => Waveform.Redo(), () => Waveform.CanRedo);
            Import = new RelayCommand(() => ChooseFile(new SelectFileOpenDialogViewModel(null, "any_file_filter", false, files => Waveform.Import(files[0]))));
            Export = new RelayCommand(() => ChooseFile(new SelectFileSaveDialogViewModel<AwgWaveform>(Waveform, null, SaveFilters.AnyFilesFilter, files => Waveform.Export(files[0]))));
            ResetZoom = new RelayCommand(() => SetVisible(0, Waveform.Count));
            GenerateShape = new RelayCommand(() => Waveform.Generate(Shape, NumberOfCycles, DutyCycle, MinimumWaveValue, MaximumWaveValue));
            FlipHorizontal = new RelayCommand(() => Waveform.FlipHorizontal());
            FlipVertical = new RelayCommand(() => Waveform.FlipVertical());
            Normalise = new RelayCommand(() => Waveform.Normalise());
            ScaleWaveform = new RelayCommand(() => Waveform.Scale(Scale));
            OffsetWaveform = new RelayCommand(() => Waveform.Offset(Offset));
            ImportWholeTrace = new RelayCommand(() => Waveform.FromSamples(ImportedSamples()), () => SelectedChannel != null);
            EventHandler onChanged = (sender, e) => OnWaveformChanged();
            Waveform.Changed += onChanged;
            ShouldDispose(System.Reactive.Disposables.Disposable.Create(() => Waveform.Changed -= onChanged));
        }

        public AwgWaveform Waveform { get; }

        public AwgGraphViewModel Graph { get; }

        public AwgZoomOverviewGraphViewModel ZoomOverview { get; }

        /// <summary>The first sample the graph shows.</summary>
        public int VisibleStart { get; private set; }

        /// <summary>The samples the graph shows.</summary>
        public int VisibleCount { get; private set; }

        #region Tool bar

        public AwgInteractionMode InteractionMode
        {
            get => _interactionMode;
            set
            {
                if (!SetProperty(ref _interactionMode, value))
                    return;
                RaisePropertyChanged(nameof(IsPanning));
                Graph.RaiseCursors();
            }
        }

        /// <summary>The pan mode's switch: true while <see cref="InteractionMode"/> is pan, false while it is draw.</summary>
        public bool IsPanning
        {
            get => InteractionMode == AwgInteractionMode.Pan;
            set => InteractionMode = value ? AwgInteractionMode.Pan : AwgInteractionMode.Draw;
        }

        public bool ZoomOverviewShowing
        {
            get => _zoomOverviewShowing;
            set => SetProperty(ref _zoomOverviewShowing, value);
        }

        /// <summary>Gives the generator the waveform and sends it to the device.</summary>
        public ICommand Apply { get; }

        public ICommand Clear { get; }

        public ICommand Undo { get; }

        public ICommand Redo { get; }

        /// <summary>Reads a waveform from the file the user chooses in the program's open dialog.</summary>
        public ICommand Import { get; }

        /// <summary>Writes the waveform to the file the user chooses in the program's save dialog.</summary>
        public ICommand Export { get; }

        public ICommand ResetZoom { get; }

        #endregion

        /// <summary>Plays of the waveform a second, when applied.</summary>
        /// <exception cref="ArgumentOutOfRangeException">Not above 0 Hz.</exception>
        public double Frequency
        {
            get => _frequency;
            set
            {
                if (!(value > 0) || double.IsInfinity(value))
                    throw new ArgumentOutOfRangeException(nameof(value), value, "The waveform plays above 0 times a second.");
                SetProperty(ref _frequency, value);
            }
        }

        /// <summary>The waveform's samples (the edit panel's number of samples).</summary>
        public int NumberOfSamples
        {
            get => Waveform.Count;
            set
            {
                if (value != Waveform.Count)
                    Waveform.Resample(value);
            }
        }

        #region Standard shapes

        public IReadOnlyList<AwgWaveShapeType> Shapes { get; } = (AwgWaveShapeType[])Enum.GetValues(typeof(AwgWaveShapeType));

        public AwgWaveShapeType Shape
        {
            get => _shape;
            set => SetProperty(ref _shape, value);
        }

        public int NumberOfCycles
        {
            get => _numberOfCycles;
            set => SetProperty(ref _numberOfCycles, value);
        }

        /// <summary>Percent of a square wave's cycle it is high.</summary>
        public double DutyCycle
        {
            get => _dutyCycle;
            set => SetProperty(ref _dutyCycle, value);
        }

        /// <summary>The shape's lowest volts.</summary>
        public double MinimumWaveValue
        {
            get => _minimumWaveValue;
            set => SetProperty(ref _minimumWaveValue, value);
        }

        public double MaximumWaveValue
        {
            get => _maximumWaveValue;
            set => SetProperty(ref _maximumWaveValue, value);
        }

        /// <summary>Fills the waveform with the shape.</summary>
        public ICommand GenerateShape { get; }

        #endregion

        #region Edits

        public ICommand FlipHorizontal { get; }

        public ICommand FlipVertical { get; }

        public ICommand Normalise { get; }

        /// <summary>The factor <see cref="ScaleWaveform"/> multiplies by.</summary>
        public double Scale
        {
            get => _scale;
            set => SetProperty(ref _scale, value);
        }

        public ICommand ScaleWaveform { get; }

        /// <summary>The volts <see cref="OffsetWaveform"/> adds.</summary>
        public double Offset
        {
            get => _offset;
            set => SetProperty(ref _offset, value);
        }

        public ICommand OffsetWaveform { get; }

        #endregion

        #region Bit streams

        public AwgBinaryBitStreamViewModel BinaryBitStream { get; }

        public AwgHexBitStreamViewModel HexBitStream { get; }

        #endregion

        #region From a channel

        /// <summary>The channels of the capture the scope shows.</summary>
        public IReadOnlyList<string> Channels =>
            _controller.ScopeModel.Waveform?.Buffers.LastOrDefault()?.Channels.Select(channel => channel.Name).ToList() ?? new List<string>();

        public string SelectedChannel
        {
            get => _selectedChannel;
            set
            {
                if (SetProperty(ref _selectedChannel, value))
                {
                    RaisePropertyChanged(nameof(NumberOfChannelSamples));
                    ((IRelayCommand)ImportWholeTrace).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>The samples of the chosen channel in the capture's newest buffer.</summary>
        public int NumberOfChannelSamples => ChannelSamples()?.Length ?? 0;

        /// <summary>Whether <see cref="ImportWholeTrace"/> takes only the samples between the time rulers.</summary>
        public bool BetweenTimeRulers
        {
            get => _betweenTimeRulers;
            set => SetProperty(ref _betweenTimeRulers, value);
        }

        /// <summary>Takes the chosen channel's samples as the waveform (those between the time rulers when <see cref="BetweenTimeRulers"/>).</summary>
        public ICommand ImportWholeTrace { get; }

        #endregion

        /// <summary>
        /// Gives the generator the waveform (its amplitude and offset from the waveform's span) at the
        /// editor's frequency, turns it on and sends it to the device.
        /// </summary>
        public void ApplyToGenerator()
        {
            Waveform.ApplyTo(_controller.ScopeModel.SignalGenerator);
            _controller.ScopeModel.SignalGenerator.Frequency = Frequency;
            _controller.ScopeModel.SignalGenerator.Enabled = true;
            _generator.Apply();
            _generator.Invalidate();
        }

        private static void ChooseFile(FileDialogViewModelBase dialog)
        {
            using (dialog)
                VelbebexIoC.Default.Resolve<IDialogService>().ShowModal(dialog);
        }

        internal void Pan(int samples) => SetVisible(VisibleStart + samples, VisibleCount);

        /// <summary>Shows <paramref name="factor"/> times the samples, about <paramref name="index"/>.</summary>
        internal void Zoom(double factor, int index)
        {
            var count = (int)Math.Round(Math.Max(2, Math.Min(Waveform.Count, VisibleCount * factor)));
            SetVisible(index - (int)Math.Round((double)(index - VisibleStart) * count / VisibleCount), count);
        }

        private void SetVisible(int start, int count)
        {
            VisibleCount = Math.Min(count, Waveform.Count);
            VisibleStart = Math.Max(0, Math.Min(Waveform.Count - VisibleCount, start));
            RaisePropertyChanged(nameof(VisibleStart));
            RaisePropertyChanged(nameof(VisibleCount));
            Graph.Render();
            ZoomOverview.Render();
        }

        private double[] ChannelSamples() =>
            _controller.ScopeModel.Waveform?.Buffers.LastOrDefault()?.Channels.FirstOrDefault(channel => channel.Name == SelectedChannel)?.Samples;

        /// <summary>
        /// The chosen channel's samples, or with <see cref="BetweenTimeRulers"/> those between the time rulers of the
        /// scope display's selected graph while both are on it.
        /// </summary>
        private double[] ImportedSamples()
        {
            var buffer = _controller.ScopeModel.Waveform?.Buffers.LastOrDefault();
            var samples = ChannelSamples();
            var rulers = VelbebexIoC.Default.Resolve<MainViewportGridViewModel>().TimeRulers;
            if (samples == null || !BetweenTimeRulers || rulers == null)
                return samples;
            var (first, second) = rulers.Value;
            var start = Math.Max(0, buffer.IndexAt(Math.Min(first, second)));
            return samples.Skip(start).Take(Math.Max(0, buffer.IndexAt(Math.Max(first, second))) - start).ToArray();
        }

        private void OnWaveformChanged()
        {
            RaisePropertyChanged(nameof(NumberOfSamples));
            ((IRelayCommand)Undo).NotifyCanExecuteChanged();
            ((IRelayCommand)Redo).NotifyCanExecuteChanged();
            if (VisibleStart + VisibleCount > Waveform.Count || VisibleCount == 0)
            {
                SetVisible(0, Waveform.Count);
                return;
            }

            Graph.Render();
            ZoomOverview.Render();
        }
    }
}
