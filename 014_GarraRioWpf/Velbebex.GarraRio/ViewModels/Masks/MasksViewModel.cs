using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types.File;
using Velbebex.GarraRio;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Masks;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;
using Velbebex.ViewModels.Measurements;

namespace Velbebex.ViewModels.Masks
{
    /// <summary>
    /// The masks: made from a waveform of the capture (<see cref="MaskCreatorViewModel"/>), imported from and
    /// exported to mask files, each capture tested against every mask that is on.
    /// </summary>
    public sealed partial class MasksViewModel : ViewModelBase
    {
        private readonly DeviceController _controller;
        private MaskViewModel _selected;

        public MasksViewModel(DeviceController controller)
        {
            _controller = controller;
            Creator = new MaskCreatorViewModel(this);
            Graph = new MasksGraphViewModel(this);
            ImportCommand = new RelayCommand(() => VelbebexIoC.Default.Resolve<IDialogService>()
                .ShowModal(new OpenMaskFileDialogViewModel(files => Import(files[0]))));
            ExportCommand = new RelayCommand(() => VelbebexIoC.Default.Resolve<IDialogService>()
                .ShowModal(new SelectFileSaveDialogViewModel<MaskViewModel>(Selected, null, SaveFilters.AnyFilesFilter, files => Export(Selected, files[0]))),
                () => Selected != null);
            controller.ScopeModel.BufferAdded += buffer => AreaSynchronizer.OnMainThread(() => Test(buffer));
            controller.Reactive.Loader.AmResumeRequested += waveforms => AreaSynchronizer.OnMainThread(Recount);
        }

        /// <summary>Raised when a capture fails a mask.</summary>
        public event Action MaskFailed;

        public ObservableCollection<MaskViewModel> Masks { get; } = new ObservableCollection<MaskViewModel>();

        /// <summary>The mask the editor's graph shows and export writes; selecting one draws the graph again.</summary>
        public MaskViewModel Selected
        {
            get => _selected;
            set
            {
                if (!SetProperty(ref _selected, value))
                    return;
                Graph.Redraw();
                ((RelayCommand)ExportCommand).NotifyCanExecuteChanged();
            }
        }

        public MaskCreatorViewModel Creator { get; }

        public MasksGraphViewModel Graph { get; }

        /// <summary>The channels a mask can be applied to.</summary>
        public IReadOnlyList<string> Channels => _controller.ScopeModel.Channels.Select(settings => settings.Name).ToList();

        /// <summary>The capture the scope shows; null before the first.</summary>
        internal WaveformItem Waveform => _controller.ScopeModel.Waveform;

        /// <summary>Imports the mask file the user picks in the open dialog.</summary>
        public ICommand ImportCommand { get; }

        /// <summary>Exports <see cref="Selected"/> to the file the user names in the save dialog.</summary>
        public ICommand ExportCommand { get; }

        /// <summary>Adds a mask, tested at once against the capture's buffers, and selects it.</summary>
        public MaskViewModel Add(Mask mask)
        {
            var item = new MaskViewModel(this, mask);
            foreach (var buffer in Waveform?.Buffers ?? Enumerable.Empty<WaveformBuffer>())
                item.Test(buffer);
            Masks.Add(item);
            Selected = item;
            return item;
        }

        public void Remove(MaskViewModel mask)
        {
            if (!Masks.Remove(mask))
                return;
            if (Selected == mask)
                Selected = Masks.FirstOrDefault();
            mask.Dispose();
        }

        /// <exception cref="IOException">The file cannot be read.</exception>
        /// <exception cref="Velbebex.Common.Exceptions.DamagedOrCorruptFileException">The file is no mask.</exception>
        public MaskViewModel Import(string path)
        {
            using (var reader = new StreamReader(path, Encoding.UTF8))
                return Add(Mask.Load(reader));
        }

        public void Export(MaskViewModel mask, string path)
        {
            using (var writer = new StreamWriter(path, false, new UTF8Encoding(false)))
                mask.Mask.Save(writer);
        }

        /// <summary>Tests the capture's buffers again against every mask that is on, from counts of zero.</summary>
        public void Recount()
        {
            foreach (var mask in Masks)
            {
                mask.ResetCounts();
                if (mask.Enabled)
                    foreach (var buffer in Waveform?.Buffers ?? Enumerable.Empty<WaveformBuffer>())
                        mask.Test(buffer);
            }
        }

        private void Test(WaveformBuffer buffer)
        {
            var failed = false;
            foreach (var mask in Masks.Where(mask => mask.Enabled))
                failed |= mask.Test(buffer);
            Graph.Redraw();
            if (failed)
                MaskFailed?.Invoke();
        }
    }

    /// <summary>
    /// Makes a mask around a channel of the capture's latest buffer, widened by a margin in time (the X axis)
    /// and in value (the Y axis).
    /// </summary>
    public sealed partial class MaskCreatorViewModel : ViewModelBase
    {
        private readonly MasksViewModel _owner;
        private string _source = "A";
        private double _timeMargin;
        private double _valueMargin = 0.1;
        private string _error;

        internal MaskCreatorViewModel(MasksViewModel owner)
        {
            _owner = owner;
            GenerateCommand = new RelayCommand(() => Generate());
        }

        /// <summary>The channels a mask can be made from.</summary>
        public IReadOnlyList<string> Sources => _owner.Channels;

        public string Source
        {
            get => _source;
            set => SetProperty(ref _source, value);
        }

        /// <summary>Seconds either side of each sample the mask leaves room for.</summary>
        public double TimeMargin
        {
            get => _timeMargin;
            set => SetProperty(ref _timeMargin, value);
        }

        /// <summary>The room above and below the waveform, in the channel's unit.</summary>
        public double ValueMargin
        {
            get => _valueMargin;
            set => SetProperty(ref _valueMargin, value);
        }

        /// <summary>Why the last generation made no mask; null when it made one.</summary>
        public string Error
        {
            get => _error;
            private set => SetProperty(ref _error, value);
        }

        public ICommand GenerateCommand { get; }

        /// <summary>Makes the mask and adds it; null (with <see cref="Error"/> set) when the capture lacks the source.</summary>
        public MaskViewModel Generate()
        {
            var buffer = _owner.Waveform?.LatestBuffer;
            if (buffer == null || buffer.Channels.All(channel => channel.Name != Source))
            {
                Error = Velbebex.MVVM.Resources.Localizer.Text("Masks_NoSourceWaveform");
                return null;
            }

            Error = null;
            return _owner.Add(Mask.FromWaveform("Mask " + Source, buffer, Source, TimeMargin, ValueMargin));
        }
    }
}
