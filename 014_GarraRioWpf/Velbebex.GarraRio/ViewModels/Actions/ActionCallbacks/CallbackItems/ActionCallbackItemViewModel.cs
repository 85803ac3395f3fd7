/*
 * Models one entry in an action's list of callbacks. It creates the option view models its type
 * needs and carries out the callback when the action fires. The constructor builds only the
 * options of its type, so the option properties of other types stay null and Execute only touches
 * the ones its type created. Execute reports problems by throwing, with a text key as the message,
 * so the caller can localise them. Saving, decoder export, external programs, sounds and stopping
 * all go through the shared ActionsViewModel, its controller, or the IoC container.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics;
using System.IO;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using GarraRio.Core.Preferences.SystemPreferences.UserPreferences.Options.Sound;
using Velbebex.Common.Interfaces;
using Velbebex.GarraRio.Reactive.SaveLoad;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Save;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.Sounds;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems
{
    /// <summary>
    /// One thing an action does when its event happens, with the options its popup shows.
    /// </summary>
    public sealed partial class ActionCallbackItemViewModel : ViewModelBase
    {
        private readonly ActionsViewModel _actions;
        /// <summary>
        /// Counts saves for numbered file names. It lives as long as this item, so numbering
        /// restarts at 1 for a new item.
        /// </summary>
        private int _saves;

        internal ActionCallbackItemViewModel(ActionsViewModel actions, ActionCallbacksViewModel owner, ActionCallbackType type)
        {
            _actions = actions;
            Type = type;
            // The item removes itself from the owner passed in. It keeps no other reference to the
            // owner.
            RemoveCommand = new RelayCommand(() => owner.Remove(this));
            switch (type)
            {
                case ActionCallbackType.Save:
                    SaveLocation = new SaveCallbackLocationViewModel();
                    SavePreference = new SaveCallbackSavePreferenceViewModel();
                    Options = new ViewModelBase[] { SaveLocation, SavePreference };
                    break;
                case ActionCallbackType.ExportDecoder:
                    ExportLocation = new ExportDecoderCallbackLocationViewModel();
                    // When no decoder-name source is set, the sources list starts empty instead of
                    // failing.
                    ExportSources = new ExportDecoderCallbackSourcesViewModel(actions.DecoderNames?.Invoke() ?? new string[0]);
                    Options = new ViewModelBase[] { ExportLocation, ExportSources };
                    break;
                case ActionCallbackType.RunExternal:
                    RunLocation = new RunExternalCallbackLocationViewModel();
                    RunArguments = new RunExternalCallbackArgumentsViewModel();
                    Options = new ViewModelBase[] { RunLocation, RunArguments };
                    break;
                case ActionCallbackType.Sound:
                    Sound = new SoundCallbackSoundPreferenceViewModel();
                    Options = new ViewModelBase[] { Sound };
                    break;
                default:
                    // Types without options, such as Stop, get an empty list, so the popup shows
                    // nothing.
                    Options = new ViewModelBase[0];
                    break;
            }
        }

        public ActionCallbackType Type { get; }

        /// <summary>
        /// For example, the Save type gives the key "Actions_Callback_Save".
        /// </summary>
        public string NameResourceId => "Actions_Callback_" + Type;

        /// <summary>The callback's name, as its button shows it.</summary>
        public string Name => Velbebex.MVVM.Resources.Localizer.Text(NameResourceId);

        /// <summary>The option view models the item's popup shows (each has its view in AppStartup).</summary>
        public IReadOnlyList<ViewModelBase> Options { get; }

        public SaveCallbackLocationViewModel SaveLocation { get; }

        public SaveCallbackSavePreferenceViewModel SavePreference { get; }

        public ExportDecoderCallbackLocationViewModel ExportLocation { get; }

        public ExportDecoderCallbackSourcesViewModel ExportSources { get; }

        public RunExternalCallbackLocationViewModel RunLocation { get; }

        public RunExternalCallbackArgumentsViewModel RunArguments { get; }

        public SoundCallbackSoundPreferenceViewModel Sound { get; }

        public ICommand RemoveCommand { get; }

        /// <summary>Does what the item does.</summary>
        /// <exception cref="Exception">It cannot be done; the message is the key of a text that says why, or the
        /// failure's own.</exception>
        internal void Execute()
        {
            // Types not listed here do nothing.
            switch (Type)
            {
                case ActionCallbackType.Save:
                    SaveCapture();
                    break;
                case ActionCallbackType.ExportDecoder:
                    // Without an exporter set on the actions view model there is nothing to export
                    // to, so the item fails with a text key.
                    if (_actions.DecoderExporter == null)
                        throw new InvalidOperationException("Actions_NoDecoderData");
                    _actions.DecoderExporter(ExportSources.SelectedSources, ExportLocation.FilePath);
                    break;
                case ActionCallbackType.RunExternal:
                    // External programs run only when the actions view model allows external code.
                    if (!_actions.AllowExternalCode)
                        throw new InvalidOperationException("Actions_ExternalCodeNotAllowed");
                    // With UseShellExecute false, the path is started directly as an executable,
                    // not opened through a file association. Disposing the returned Process only
                    // releases its handle; the program keeps running and nothing waits for it. A
                    // null result is tolerated.
                    Process.Start(new ProcessStartInfo(RunLocation.FilePath, RunArguments.Arguments) { UseShellExecute = false })?.Dispose();
                    break;
                case ActionCallbackType.Sound:
                    PlaySound();
                    break;
                case ActionCallbackType.Stop:
                    _actions.Controller.Stop();
                    break;
            }
        }

        /// <summary>
        /// Saves the capture the scope shows, with its reference waveforms, to the location (numbered _1, _2 ...
        /// when each save makes a new file).
        /// </summary>
        private void SaveCapture()
        {
            var path = SaveLocation.FilePath;
            // An empty location is refused before anything is saved.
            if (path.Length == 0)
                throw new InvalidOperationException("Actions_NoSaveLocation");
            if (SavePreference.Preference == SaveCallbackPreference.NewFileEachTime)
                path = Path.Combine(Path.GetDirectoryName(path) ?? string.Empty, Path.GetFileNameWithoutExtension(path) + "_" + ++_saves + Path.GetExtension(path));
            Exception error = null;
            // The handler only records the error reported with the completion, so a failure can be
            // thrown here after the save.
            void OnCompleted(object sender, SaveCompletedEventArgs e) => error = e.Error;
            var saver = _actions.Controller.Reactive.Saver;
            // The handler is attached before Save and removed in the finally block, so it never
            // stays on the shared saver, even when Save throws.
            saver.SaveCompleted += OnCompleted;
            try
            {
                saver.Save(path, new FileSaveOptions { AttachReferenceChannels = true });
            }
            finally
            {
                saver.SaveCompleted -= OnCompleted;
            }

            // A failure reported through the event reaches the caller as an exception, like the
            // other failures of Execute.
            if (error != null)
                throw error;
        }

        /// <summary>
        /// Plays the sound through the program's sound factory, which GarraRio.exe registers: its players are
        /// Windows' (SoundPlayer, WPF's MediaPlayer), so sounds play on Windows only.
        /// </summary>
        private void PlaySound()
        {
            // When no sound factory is registered, playing is refused with a text key instead of a
            // resolve failure.
            if (!VelbebexIoC.Default.IsRegistered<ISoundFactory>())
                throw new PlatformNotSupportedException("Actions_SoundWindowsOnly");
            var factory = VelbebexIoC.Default.Resolve<ISoundFactory>();
            // Built-in sounds are looked up by name, for example "ActionSound_Beep".
            var sound = Sound.Preference == SoundPreference.CustomFile
                ? factory.CreateFromFile(Sound.CustomFile.FilePath)
                : factory.CreateFromResource("ActionSound_" + Sound.Preference);
            // Disposing stops the sound, which tells PlaybackCompleted again: the handler goes first.
            Action done = null;
            done = () =>
            {
                sound.PlaybackCompleted -= done;
                sound.Dispose();
            };
            // The handler is attached before Play, so an early completion is not missed.
            sound.PlaybackCompleted += done;
            sound.Play();
        }
    }
}
