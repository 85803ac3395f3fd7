using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Linq;
using System.Text;
using Velbebex.Common;
using Velbebex.GarraRio.CircularDataBuffer;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.GarraRio.Reactive.SaveProcess;
using Velbebex.GarraRio.ReferenceWaveforms;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;

namespace Velbebex.GarraRio.Reactive.SaveLoad
{
    /// <summary>
    /// Saves a capture as a .pssx file, a setup (.pssettings: the header alone) or an export (CSV).
    /// </summary>
    public sealed class SaveFileManager
    {
        private readonly Func<IWaveformItem> _currentWaveform;
        private readonly SaveAndUploadProcess _process;
        private IWaveformItem _waveform;

        /// <summary>
        /// A manager that saves the capture given to <see cref="SetWaveform"/>.
        /// </summary>
        public SaveFileManager()
        {
        }

        /// <summary>
        /// The scope's own saver: it saves the capture the scope holds, and keeps the user's file paths.
        /// </summary>
        internal SaveFileManager(Func<IWaveformItem> currentWaveform, SaveAndUploadProcess process)
        {
            _currentWaveform = currentWaveform;
            _process = process;
        }

        /// <summary>
        /// Raised when a save has ended, saved or not.
        /// </summary>
        public event EventHandler<SaveCompletedEventArgs> SaveCompleted;

        public void SetWaveform(IWaveformItem waveform)
        {
            _waveform = waveform;
        }

        /// <summary>
        /// Saves the capture, then tells <see cref="FileSaveOptions.SavedCallback"/> and
        /// <see cref="SaveCompleted"/> whether it was saved. A failed save is traced; it throws nothing.
        /// </summary>
        public void Save(string filePath, FileSaveOptions options)
        {
            Exception error = null;
            try
            {
                Write(filePath, options);
            }
            catch (Exception exception)
            {
                error = exception;
                Tracer.WriteException(TraceLevel.Error, "GarraRio: saving " + filePath + " failed.", exception);
            }

            if (error == null)
                _process?.RememberFile(filePath, options.SetLastFilePath, options.PushToRecentFiles);
            options.SavedCallback?.Invoke(error == null);
            SaveCompleted?.Invoke(this, new SaveCompletedEventArgs(filePath, error));
        }

        private void Write(string filePath, FileSaveOptions options)
        {
            var waveform = (WaveformItem)(_waveform ?? _currentWaveform?.Invoke())
                           ?? throw new InvalidOperationException("There is no capture to save.");
            var fileType = options.FileType != GarraRioFileType.NoType
                ? options.FileType
                : FileExtensions.GetFileType(Path.GetExtension(filePath));
            var buffers = options.RequestedBuffers?.GetBuffers() ?? waveform.Buffers.ToList();

            switch (fileType)
            {
                case GarraRioFileType.Pssx:
                case GarraRioFileType.Pssettings:
                    if (fileType == GarraRioFileType.Pssettings)
                        buffers = new WaveformBuffer[0];
                    var header = new FileSettings(waveform.Settings);
                    var references = options.AttachReferenceChannels && fileType == GarraRioFileType.Pssx ? waveform.References : new List<ReferenceWaveform>();
                    waveform.WriteNotesAndReferences(header, references);
                    header.Set("FileGuid", options.FileGuid);
                    header.Set("ReadOnly", options.ReadOnly);
                    header.Set("Buffers", buffers.Count);
                    using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
                        PssxFormat.Write(writer, header, buffers, references.Select(reference => reference.ToBuffer()));
                    break;
                case GarraRioFileType.Csv:
                    using (var writer = new StreamWriter(filePath, false, new UTF8Encoding(false)))
                        WriteCsv(writer, buffers);
                    break;
                default:
                    throw new NotSupportedException("GarraRio saves no file of the type '" + Path.GetExtension(filePath) + "'.");
            }
        }

        /// <summary>
        /// One table a buffer, the tables a blank line apart: the time from the trigger in seconds, then each
        /// channel in its unit.
        /// </summary>
        internal static void WriteCsv(TextWriter writer, IReadOnlyList<WaveformBuffer> buffers)
        {
            for (var b = 0; b < buffers.Count; b++)
            {
                if (b > 0)
                    writer.WriteLine();
                var buffer = buffers[b];
                var headings = new[] { "Time (s)" }.Concat(buffer.Channels.Select(channel => channel.Name + " (" + channel.Unit + ")")).ToList();
                var columns = new[] { Enumerable.Range(0, buffer.SampleCount).Select(buffer.TimeAt).ToArray() }
                    .Concat(buffer.Channels.Select(channel => channel.Samples)).ToList();
                CsvWriter.WriteTable(writer, headings, columns);
            }
        }
    }

    /// <summary>
    /// How a save ended.
    /// </summary>
    public sealed class SaveCompletedEventArgs : EventArgs
    {
        public SaveCompletedEventArgs(string filePath, Exception error)
        {
            FilePath = filePath;
            Error = error;
        }

        public string FilePath { get; }

        /// <summary>Why the save failed; null when the file was saved.</summary>
        public Exception Error { get; }

        public bool Saved => Error == null;
    }
}
