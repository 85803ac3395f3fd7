using System;
using NorleFen.UI.UIMessages;
using Velbebex.Common.Types.Messaging;
using Velbebex.MVVM.IoC;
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
        private const string DoNotDisplayAgainKey = "Confirmation.DoNotDisplayAgain.";

        private readonly Func<IDialogService> _dialogService;
        private readonly SettingsStore _settings;

        public MessageService()
            : this(() => VelbebexIoC.Default.Resolve<IDialogService>(), VelbebexIoC.Default.Resolve<SettingsStore>())
        {
        }

        public MessageService(Func<IDialogService> dialogService, SettingsStore settings)
        {
            _dialogService = dialogService;
            _settings = settings;
        }

        /// <inheritdoc />
        public void ShowMessage(MessageType type, string message)
        {
            using (var viewModel = new MessageViewModel(type, message))
            {
                _dialogService().ShowModal(viewModel);
            }
        }

        /// <inheritdoc />
        public void ShowConfirmation(string title, string message, DoNotDisplayAgainOption option, Action onConfirmed)
        {
            string key = DoNotDisplayAgainKey + title;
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

            if (!viewModel.Confirmed)
            {
                return;
            }

            if (viewModel.DoNotDisplayAgain)
            {
                _settings.SetValue(key, bool.TrueString);
            }

            onConfirmed?.Invoke();
        }
    }
}
