using System.Collections.Generic;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.GarraRio.Reactive.SaveLoad.Loading;

namespace Velbebex.GarraRio.Reactive.SaveProcess
{
    /// <summary>
    /// The loading and saving of the scope's captures, and the file paths the user has used.
    /// </summary>
    public sealed partial class SaveAndUploadProcess
    {
        internal SaveAndUploadProcess(DeviceController controller)
        {
            Loader = new Loader(waveform => controller.ScopeModel.Waveform = waveform, this);
            Saver = new SaveFileManager(() => controller.LoadedWaveform, this);
        }

        public Loader Loader { get; }

        /// <summary>Saves the capture the scope holds.</summary>
        public SaveFileManager Saver { get; }

        /// <summary>The file last opened or saved; null before the first.</summary>
        public string LastFilePath { get; private set; }

        /// <summary>The files opened or saved, the latest first.</summary>
        public IList<string> RecentFiles { get; } = new List<string>();

        internal void RememberFile(string filePath, bool setLastFilePath, bool pushToRecentFiles)
        {
            if (setLastFilePath)
                LastFilePath = filePath;
            if (pushToRecentFiles)
            {
                RecentFiles.Remove(filePath);
                RecentFiles.Insert(0, filePath);
            }
        }
    }
}
