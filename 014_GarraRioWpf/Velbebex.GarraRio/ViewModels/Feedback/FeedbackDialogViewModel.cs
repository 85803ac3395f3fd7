using CommunityToolkit.Mvvm.Input;
using System;
using System.Diagnostics;
using System.Globalization;
using System.IO;
using System.Reflection;
using System.Text;
using System.Windows.Input;
using Velbebex.Common.Preferences;
using Velbebex.Common.Types.Tracer;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Feedback
{
    /// <summary>
    /// The user's feedback on the program. Sending keeps it in a file of the feedback folder (in the user's
    /// local data folder) and writes it to the trace; the feedback service is not part of this source, so
    /// nothing leaves the machine. The dialog ends once it is sent or closed.
    /// </summary>
    public sealed partial class FeedbackDialogViewModel : ViewModelBase
    {
        private readonly string _folder;
        private string _message;
        private string _email;

        public FeedbackDialogViewModel()
            : this(Path.Combine(ApplicationPaths.LocalUserData, "Feedback"))
        {
        }

        public FeedbackDialogViewModel(string folder)
        {
            _folder = folder;
            SendCommand = new RelayCommand(Send, () => !string.IsNullOrWhiteSpace(Message));
            DialogClosedCommand = new RelayCommand(Dispose);
        }

        /// <summary>
        /// What the user has to say; feedback without it cannot be sent.
        /// </summary>
        public string Message
        {
            get => _message;
            set
            {
                if (SetProperty(ref _message, value))
                {
                    ((IRelayCommand)SendCommand).NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Where the user may be answered; may stay empty.
        /// </summary>
        public string Email
        {
            get => _email;
            set => SetProperty(ref _email, value);
        }

        /// <summary>
        /// The file the feedback was kept in; null until it is sent.
        /// </summary>
        public string SentFilePath { get; private set; }

        public ICommand SendCommand { get; }

        /// <summary>
        /// The dialog was closed without its own command; the feedback is dropped.
        /// </summary>
        public ICommand DialogClosedCommand { get; }

        private void Send()
        {
            if (!SendCommand.CanExecute(null))
            {
                return;
            }

            var assembly = Assembly.GetEntryAssembly() ?? typeof(FeedbackDialogViewModel).Assembly;
            var text = new StringBuilder()
                .AppendLine("Date: " + DateTime.Now.ToString("u", CultureInfo.InvariantCulture))
                .AppendLine("Program: " + assembly.GetName().Name + " " + assembly.GetName().Version)
                .AppendLine("System: " + Environment.OSVersion)
                .AppendLine("E-mail: " + (Email ?? string.Empty).Trim())
                .AppendLine()
                .AppendLine(Message.Trim())
                .ToString();

            Directory.CreateDirectory(_folder);
            SentFilePath = Path.Combine(_folder, "Feedback-" + DateTime.Now.ToString("yyyyMMdd-HHmmss-fff", CultureInfo.InvariantCulture) + ".txt");
            File.WriteAllText(SentFilePath, text, Encoding.UTF8);
            ReactiveTracer.WriteLine(TraceLevel.Info, "Feedback kept in " + SentFilePath + " (not sent):" + Environment.NewLine + text, "Feedback");
            Dispose();
        }
    }
}
