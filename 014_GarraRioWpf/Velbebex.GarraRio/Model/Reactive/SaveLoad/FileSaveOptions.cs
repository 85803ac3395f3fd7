using System;
using Velbebex.GarraRio.CircularDataBuffer.IdCollections;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>
    /// How a capture is to be saved (<see cref="SaveFileManager.Save"/>).
    /// </summary>
    public sealed class FileSaveOptions
    {
        /// <summary>The type to write; <see cref="GarraRioFileType.NoType"/> takes it from the file's extension.</summary>
        public GarraRioFileType FileType { get; set; }

        public SavePreference SavePreference { get; set; }

        /// <summary>A picture of the scope's view; the view draws it, so the model attaches none.</summary>
        public bool AttachLargeImage { get; set; }

        /// <summary>Whether a .pssx file takes the capture's reference waveforms (its ContainsReferences says so).</summary>
        public bool AttachReferenceChannels { get; set; }

        public bool SetLastFilePath { get; set; }

        public bool PushToRecentFiles { get; set; }

        /// <summary>Marks the file read-only in its header.</summary>
        public bool ReadOnly { get; set; }

        public Guid FileGuid { get; set; }

        /// <summary>The buffers to save; null saves every buffer of the capture.</summary>
        public BufferIdCollection RequestedBuffers { get; set; }

        /// <summary>Called with whether the file was saved, before <see cref="SaveFileManager.SaveCompleted"/>.</summary>
        public Action<bool> SavedCallback { get; set; }

        /// <summary>Whether the save reports its progress to the view; the model's saves end before they return.</summary>
        public bool ReportProgress { get; set; }
    }

    /// <summary>
    /// When a capture is saved.
    /// </summary>
    public enum SavePreference
    {
        SaveAlways
    }
}
