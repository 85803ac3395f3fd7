using System;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Text;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Measurement logging: while enabled, each capture appends a line to a CSV file (the time, then each
    /// measurement's value in the latest buffer); a heading line comes first, and again when the measurements
    /// change. Logging stops itself once the capture limit or the time limit (each when enabled) is reached.
    /// </summary>
    public sealed partial class MeasurementLoggingViewModel : ViewModelBase
    {
        private bool _enabled;
        private string _filePath = string.Empty;
        private bool _captureLimitEnabled;
        private int _captureLimit = 100;
        private bool _timeLimitEnabled;
        private double _timeLimit = 60;
        private int _loggedCaptures;
        private DateTime _started;
        private string _heading;

        public MeasurementLoggingViewModel()
        {
            ChooseFilePath = new RelayCommand(() => VelbebexIoC.Default.Resolve<IDialogService>()
                .ShowModal(new MeasurementsLoggingFilePathDialogViewModel(files => FilePath = files[0]) { FilePath = FilePath }));
        }

        /// <summary>Enabling starts a new log: the counts and the time limit start again.</summary>
        public bool Enabled
        {
            get => _enabled;
            set
            {
                if (!SetProperty(ref _enabled, value) || !value)
                    return;
                LoggedCaptures = 0;
                _started = DateTime.Now;
                _heading = null;
            }
        }

        /// <summary>The CSV file the lines are appended to.</summary>
        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value ?? string.Empty);
        }

        /// <summary>Asks for <see cref="FilePath"/> in the save dialog, which opens on the file chosen before.</summary>
        public ICommand ChooseFilePath { get; }

        public bool CaptureLimitEnabled
        {
            get => _captureLimitEnabled;
            set => SetProperty(ref _captureLimitEnabled, value);
        }

        /// <summary>The captures a log takes at most.</summary>
        public int CaptureLimit
        {
            get => _captureLimit;
            set => SetProperty(ref _captureLimit, Math.Max(1, value));
        }

        public bool TimeLimitEnabled
        {
            get => _timeLimitEnabled;
            set => SetProperty(ref _timeLimitEnabled, value);
        }

        /// <summary>Seconds a log lasts at most.</summary>
        public double TimeLimit
        {
            get => _timeLimit;
            set => SetProperty(ref _timeLimit, Math.Max(0, value));
        }

        /// <summary>The captures logged since logging was enabled.</summary>
        public int LoggedCaptures
        {
            get => _loggedCaptures;
            private set => SetProperty(ref _loggedCaptures, value);
        }

        /// <summary>
        /// Appends the latest values of <paramref name="lozenges"/>, as a capture has just been made.
        /// </summary>
        internal void Log(IReadOnlyList<MeasurementLozengeViewModel> lozenges)
        {
            if (!Enabled || FilePath.Length == 0)
                return;
            var now = DateTime.Now;
            if (TimeLimitEnabled && (now - _started).TotalSeconds > TimeLimit)
            {
                Enabled = false;
                return;
            }

            var heading = "Time," + string.Join(",", lozenges.Select(lozenge => lozenge.Type + " " + lozenge.Channel + " (" + lozenge.Unit + ")"));
            var text = new StringBuilder();
            if (heading != _heading)
                text.AppendLine(heading);
            text.AppendLine(now.ToString("yyyy-MM-dd HH:mm:ss.fff", CultureInfo.InvariantCulture) + "," +
                            string.Join(",", lozenges.Select(lozenge => lozenge.Statistics.Value.ToString("R", CultureInfo.InvariantCulture))));
            File.AppendAllText(FilePath, text.ToString());
            _heading = heading;
            LoggedCaptures++;
            if (CaptureLimitEnabled && LoggedCaptures >= CaptureLimit)
                Enabled = false;
        }
    }
}
