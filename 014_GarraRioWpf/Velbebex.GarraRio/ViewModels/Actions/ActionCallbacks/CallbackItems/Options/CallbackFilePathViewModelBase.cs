using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options
{
    /// <summary>
    /// An action's option that names a file: where to save or export, the program to run, the sound to play.
    /// </summary>
    public abstract partial class CallbackFilePathViewModelBase : ViewModelBase
    {
        private string _filePath = string.Empty;

        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value ?? string.Empty);
        }
    }
}
