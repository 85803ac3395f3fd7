using System;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.Reactive.Enums;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// The capture mode and the buffer of the capture shown, which the main window's toolbars choose.
    /// </summary>
    public sealed partial class ScopeModel
    {
        private CaptureMode _captureMode;
        private WaveformItem _selectedWaveform;
        private int _selectedBufferIndex;

        /// <summary>Raised when the capture shown is replaced or takes a new buffer.</summary>
        public event EventHandler WaveformChanged;

        /// <summary>Raised when <see cref="CaptureMode"/> changes.</summary>
        public event EventHandler CaptureModeChanged;

        /// <summary>Raised when another buffer of the capture is shown.</summary>
        public event EventHandler SelectedBufferChanged;

        public CaptureMode CaptureMode
        {
            get => _captureMode;
            set
            {
                if (_captureMode == value)
                    return;
                _captureMode = value;
                CaptureModeChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The number of buffers the capture shown holds; 0 without one.</summary>
        public int BufferCount => Waveform?.Buffers.Count ?? 0;

        /// <summary>
        /// The buffer shown, 0 the oldest of the capture; -1 when there is none. A capture that is new or has
        /// just been loaded shows its newest buffer; a value outside the capture's buffers is brought inside.
        /// </summary>
        public int SelectedBufferIndex
        {
            get
            {
                var count = BufferCount;
                if (count == 0)
                    return -1;
                return Waveform == _selectedWaveform ? Math.Min(_selectedBufferIndex, count - 1) : count - 1;
            }
            set
            {
                var count = BufferCount;
                if (count == 0)
                    return;
                var index = Math.Max(0, Math.Min(count - 1, value));
                if (Waveform == _selectedWaveform && index == SelectedBufferIndex)
                    return;
                _selectedWaveform = Waveform;
                _selectedBufferIndex = index;
                SelectedBufferChanged?.Invoke(this, EventArgs.Empty);
            }
        }

        /// <summary>The buffer shown; null when the scope holds no capture.</summary>
        public WaveformBuffer SelectedBuffer => SelectedBufferIndex < 0 ? null : Waveform.Buffers[SelectedBufferIndex];
    }
}
