/*
 * Shows information messages and yes/no confirmations as modal dialogs through the dialog service.
 * The confirmation overloads call the caller's callback when the question is answered, or skip the
 * dialog entirely if the question is not to be shown. A "do not display again" choice is kept in
 * the SettingsStore under a key built from the title, so it lasts beyond the current run.
 */
using System;
using NorleFen.UI.UIMessages;
using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.IoC;
using Velbebex.MVVM.Resources;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.Dialogs
{
    /// <summary>
    /// Shows messages and confirmations through the dialog service. A confirmation the user asked not to
    /// see again counts as confirmed from then on, in this and later starts.
    /// </summary>
    public sealed partial class MessageService : IMessageService
    {
        /// <summary>
        /// The dialog title is appended, so confirmations with the same title share one stored
        /// choice. For example, "Delete" gives "Confirmation.DoNotDisplayAgain.Delete".
        /// </summary>
        private const string DoNotDisplayAgainKey = "Confirmation.DoNotDisplayAgain.";

        /// <summary>
        /// Held as a factory so the dialog service is resolved each time a dialog is shown, not at
        /// construction.
        /// </summary>
        private readonly Func<IDialogService> _dialogService;
        private readonly SettingsStore _settings;
        private readonly Localizer _localizer;

        /// <summary>
        /// Resolves the settings store and localizer immediately, so both must be registered before
        /// this constructor runs.
        /// </summary>
        public MessageService()
            : this(() => VelbebexIoC.Default.Resolve<IDialogService>(), VelbebexIoC.Default.Resolve<SettingsStore>(), VelbebexIoC.Default.Resolve<Localizer>())
        {
        }

        public MessageService(Func<IDialogService> dialogService, SettingsStore settings, Localizer localizer)
        {
            _dialogService = dialogService;
            _settings = settings;
            _localizer = localizer;
        }

        /// <inheritdoc />
        public void ShowMessage(MessageType type, string message)
        {
            using (var viewModel = new MessageViewModel(type, message))
            {
                // ShowModal blocks until the dialog closes. The view model is disposed afterwards,
                // even if showing it throws.
                _dialogService().ShowModal(viewModel);
            }
        }

        /// <summary>
        /// Asks the question under <paramref name="messageResourceId"/>; a question the user no longer sees
        /// (<paramref name="displayAgain"/> false) is answered yes without being shown.
        /// </summary>
        public void ShowMessage(MessageType type, string title, string messageResourceId, bool displayAgain, Action<bool> onAnswered)
        {
            if (!displayAgain)
            {
                onAnswered?.Invoke(true);
                return;
            }

            // The question text is looked up through the localizer from the resource id.
            var viewModel = new ConfirmationViewModel(title, _localizer.GetString(messageResourceId));
            try
            {
                _dialogService().ShowModal(viewModel);
            }
            finally
            {
                viewModel.Dispose();
            }

            // The callback gets the user's answer.
            onAnswered?.Invoke(viewModel.Confirmed);
        }

        /// <inheritdoc />
        public void ShowConfirmation(string title, string message, DoNotDisplayAgainOption option, Action onConfirmed)
        {
            string key = DoNotDisplayAgainKey + title;
            // The stored choice is honoured only when the caller allows the option, and only when
            // the stored value is exactly bool.TrueString.
            if (option == DoNotDisplayAgainOption.Allow && _settings.GetValue(key) == bool.TrueString)
            {
                onConfirmed?.Invoke();
                return;
            }

            var viewModel = new ConfirmationViewModel(title, message, option);
            try
            {
                _dialogService().ShowModal(viewModel);
            }
            finally
            {
                viewModel.Dispose();
            }

            // A declined confirmation neither calls back nor stores the choice.
            if (!viewModel.Confirmed)
            {
                return;
            }

            if (viewModel.DoNotDisplayAgain)
            {
                // Stored only when the user confirmed, so a skipped dialog always counts as a yes.
                _settings.SetValue(key, bool.TrueString);
            }

            onConfirmed?.Invoke();
        }
    }
}
