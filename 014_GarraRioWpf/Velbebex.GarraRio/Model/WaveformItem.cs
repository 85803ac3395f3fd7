using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;

namespace Velbebex.GarraRio
{
    /// <summary>
    /// A capture: its buffers and the scope's settings it was made with, captured on the scope or loaded from a
    /// file.
    /// </summary>
    public sealed partial class WaveformItem : IWaveformItem
    {
        public WaveformItem(FileSettings settings, int bufferCapacity)
        {
            Settings = settings;
            Buffers = new CircularBuffer(bufferCapacity);
        }

        /// <summary>
        /// The scope's settings the capture was made with (<see cref="ScopeModel.GetSettings"/>); for a loaded
        /// capture, the file's header.
        /// </summary>
        public FileSettings Settings { get; internal set; }

        public CircularBuffer Buffers { get; }

        /// <summary>The newest buffer of the capture; null when it has none.</summary>
        public WaveformBuffer LatestBuffer => Buffers.Count == 0 ? null : Buffers[Buffers.Count - 1];

        public string FilePath { get; internal set; }
    }
}
