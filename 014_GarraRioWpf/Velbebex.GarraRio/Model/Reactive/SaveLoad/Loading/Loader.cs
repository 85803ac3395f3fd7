using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Text;
using Velbebex.Common;
using Velbebex.GarraRio.FileHandling;
using Velbebex.GarraRio.Reactive.SaveLoad.Interfaces;
using Velbebex.GarraRio.Reactive.SaveProcess;
using Velbebex.Helpers.Files;

namespace Velbebex.GarraRio.Reactive.SaveLoad.Loading
{
    /// <summary>
    /// Loads a .pssx file as the capture the scope holds.
    /// </summary>
    public sealed class Loader
    {
        private readonly Action<WaveformItem> _loaded;
        private readonly SaveAndUploadProcess _process;

        internal Loader(Action<WaveformItem> loaded, SaveAndUploadProcess process)
        {
            _loaded = loaded;
            _process = process;
        }

        /// <summary>
        /// Raised after a load that asked for it, with the captures loaded: the view resumes with them.
        /// </summary>
        public event Action<ICollection<IWaveformItem>> AmResumeRequested;

        /// <summary>
        /// Loads the file; false when it cannot be read, with the failure traced and the scope's capture left as
        /// it was.
        /// </summary>
        /// <param name="fileType">Set to the type of the file loaded.</param>
        /// <param name="requestResume">Whether to raise <see cref="AmResumeRequested"/> once it is loaded.</param>
        public bool LoadFile(LoadFileSettings settings, ref GarraRioFileType fileType, bool requestResume)
        {
            WaveformItem waveform;
            try
            {
                using (var reader = new StreamReader(settings.FilePath, Encoding.UTF8))
                    waveform = PssxFormat.Read(reader, settings.FilePath);
            }
            catch (Exception error)
            {
                Tracer.WriteException(settings.ExceptionIsCritical ? TraceLevel.Error : TraceLevel.Warning,
                    "GarraRio: " + settings.FilePath + " cannot be loaded.", error);
                return false;
            }

            fileType = GarraRioFileType.Pssx;
            _loaded(waveform);
            if (settings.UpdateUserPaths)
                _process.RememberFile(settings.FilePath, true, true);
            if (requestResume)
                AmResumeRequested?.Invoke(new List<IWaveformItem> { waveform });
            return true;
        }
    }
}
