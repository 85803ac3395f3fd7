using CommunityToolkit.Mvvm.Input;
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Windows.Input;
using Velbebex.Common.Preferences;
using Velbebex.GarraRio;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.Helpers.Files;
using Velbebex.Helpers.Files.CSV;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Settings;
using Velbebex.ViewModels.VehicleDetails;

namespace Velbebex.ViewModels.SaveFileProcess
{
    /// <summary>
    /// What save and send found.
    /// </summary>
    public enum SaveFileProcessState
    {
        NotSaved,

        /// <summary>Saved; no server is set, so it was not sent.</summary>
        SavedNotSent,

        /// <summary>Saved; the server did not take it.</summary>
        SendFailed,

        SavedAndSent,
    }

    /// <summary>
    /// Save and send: the capture the scope holds is saved as a .pssx file (folder and name as the user gives
    /// them) with the session's vehicle details, the channels' labels and the user's notes in its header, then
    /// sent to the save-and-send server the setting names. Nothing is saved while a name is missing or the
    /// vehicle details have a mistake.
    /// </summary>
    public sealed partial class SaveFileProcessViewModel : ViewModelBase
    {
        internal const string ServerAddressKey = "SaveAndSend.ServerAddress";
        private const string FolderKey = "SaveAndSend.Folder";

        private readonly DeviceController _controller;
        private readonly SettingsStore _settings;
        private string _folder;
        private string _fileName;
        private string _notes;
        private SaveFileProcessState _state;

        public SaveFileProcessViewModel(DeviceController controller, VehicleDetailsPropertiesViewModel vehicleDetails, SettingsStore settings)
        {
            _controller = controller;
            _settings = settings;
            VehicleDetails = vehicleDetails;
            _folder = settings.GetValue(FolderKey, ApplicationPaths.PersonalFolder);
            _fileName = "GarraRio " + DateTime.Now.ToString("yyyy-MM-dd HH-mm-ss");
            _notes = controller.ScopeModel.Waveform?.Notes;
            SaveAndUploadCommand = new RelayCommand(SaveAndSend, () => Mistakes.Count == 0);
            CancelCommand = new RelayCommand(Dispose);
        }

        public VehicleDetailsPropertiesViewModel VehicleDetails { get; }

        public string Folder
        {
            get => _folder;
            set => SetProperty(ref _folder, value);
        }

        public string FileName
        {
            get => _fileName;
            set => SetProperty(ref _fileName, value);
        }

        /// <summary>The notes saved with the capture: at first the capture's own, as the Notes tool holds them.</summary>
        public string Notes
        {
            get => _notes;
            set => SetProperty(ref _notes, value);
        }

        public SaveFileProcessState State
        {
            get => _state;
            private set => SetProperty(ref _state, value);
        }

        /// <summary>
        /// The file saved; null until it is.
        /// </summary>
        public string FilePath { get; private set; }

        /// <summary>
        /// What stops the save: "FileName", "Folder", "Capture" (none to save) and the vehicle details' fields
        /// with a mistake.
        /// </summary>
        public IReadOnlyList<string> Mistakes
        {
            get
            {
                var mistakes = new List<string>();
                if (string.IsNullOrWhiteSpace(FileName) || FileName.IndexOfAny(Path.GetInvalidFileNameChars()) >= 0)
                {
                    mistakes.Add(nameof(FileName));
                }

                if (string.IsNullOrWhiteSpace(Folder) || !Directory.Exists(Folder))
                {
                    mistakes.Add(nameof(Folder));
                }

                if (!(_controller.LoadedWaveform is WaveformItem))
                {
                    mistakes.Add("Capture");
                }

                return mistakes.Concat(VehicleDetails.InvalidFields).ToList();
            }
        }

        public ICommand SaveAndUploadCommand { get; }

        public ICommand CancelCommand { get; }

        private void SaveAndSend()
        {
            if (Mistakes.Count > 0)
            {
                return;
            }

            var waveform = (WaveformItem)_controller.LoadedWaveform;
            VehicleDetails.Write(waveform.Settings);
            foreach (var channel in _controller.ScopeModel.Channels.Where(channel => channel.Label != null))
            {
                waveform.Settings.Set("Channel." + channel.Name + ".Label", channel.Label);
            }

            waveform.Notes = Notes ?? string.Empty;
            var path = Path.Combine(Folder, FileName.Trim() + FileExtensions.GetFileExtension(GarraRioFileType.Pssx));
            bool saved = false;
            _controller.Reactive.Saver.Save(path, new FileSaveOptions { FileType = GarraRioFileType.Pssx, SetLastFilePath = true, PushToRecentFiles = true, SavedCallback = result => saved = result });
            if (!saved)
            {
                State = SaveFileProcessState.NotSaved;
                return;
            }

            FilePath = path;
            _settings.SetValue(FolderKey, Folder);
            var server = _settings.GetValue(ServerAddressKey);
            State = string.IsNullOrWhiteSpace(server) ? SaveFileProcessState.SavedNotSent
                : _controller.Reactive.Send(path, server) ? SaveFileProcessState.SavedAndSent
                : SaveFileProcessState.SendFailed;
            Dispose();
        }
    }
}
