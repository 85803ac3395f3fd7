using System.Collections.Generic;
using System.Linq;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive;
using Velbebex.GarraRio.Reactive.Channels;
using Velbebex.GarraRio.Reactive.Enums;
using Velbebex.GarraRio.Reactive.SaveLoad.Loading;
using Velbebex.GarraRio.ReferenceWaveforms;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// The scope as the views see it: the settings of its channels, timebase and trigger, its capture state and
    /// the capture it shows (made on the device or loaded from a file).
    /// </summary>
    public sealed partial class ScopeModel
    {
        private WaveformItem _liveWaveform;
        private WaveformItem _waveform;

        internal ScopeModel(DeviceController controller)
        {
            Channels = new[] { "A", "B", "C", "D" }.Select(name => new ChannelSettings(name)).ToList().AsReadOnly();
            ProgressiveScopeFileModel = new ProgressiveScopeFileModel(controller);
        }

        public IReadOnlyList<ChannelSettings> Channels { get; }

        public TimebaseSettings Timebase { get; } = new TimebaseSettings();

        public TriggerSettings Trigger { get; } = new TriggerSettings();

        public DeviceInstanceState State { get; internal set; }

        /// <summary>The capture shown: the one being made on the device, or the one last loaded.</summary>
        public WaveformItem Waveform
        {
            get => _waveform;
            internal set
            {
                _waveform = value;
                WaveformChanged?.Invoke(this, System.EventArgs.Empty);
            }
        }

        /// <summary>Opens files into the scope, as the menu and the command line do.</summary>
        public ProgressiveScopeFileModel ProgressiveScopeFileModel { get; }

        /// <summary>
        /// The settings of the channels, timebase and trigger, as a file's header holds them.
        /// </summary>
        public FileSettings GetSettings()
        {
            var settings = new FileSettings();
            foreach (var channel in Channels)
                channel.Write(settings);
            Timebase.Write(settings);
            Trigger.Write(settings);
            return settings;
        }

        /// <summary>Raised when <see cref="ApplySettings"/> has given the scope new settings.</summary>
        public event System.EventHandler SettingsApplied;

        /// <summary>
        /// Takes the settings that a file's header holds; those it lacks stay as they are.
        /// </summary>
        public void ApplySettings(FileSettings settings)
        {
            foreach (var channel in Channels)
                channel.Read(settings, Probes);
            Timebase.Read(settings);
            Trigger.Read(settings);
            SettingsApplied?.Invoke(this, System.EventArgs.Empty);
        }

        /// <summary>
        /// Adds a buffer captured on the device and tells <see cref="BufferAdded"/>. The capture being made takes
        /// it; a new capture begins (with the reference waveforms of the one shown) when a file has been loaded
        /// since, or the buffer count has changed.
        /// </summary>
        internal void AddBuffer(WaveformBuffer buffer)
        {
            if (_liveWaveform == null || Waveform != _liveWaveform || _liveWaveform.Buffers.Capacity != Timebase.BufferCount)
            {
                _liveWaveform = new WaveformItem(null, Timebase.BufferCount);
                _liveWaveform.References.AddRange(Waveform?.References ?? new List<ReferenceWaveform>());
            }

            _liveWaveform.Settings = GetSettings();
            _liveWaveform.Buffers.Add(buffer);
            Waveform = _liveWaveform;
            BufferAdded?.Invoke(buffer);
        }
    }
}
