using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.RunExternal
{
    /// <summary>
    /// The program an action runs.
    /// </summary>
    public sealed partial class RunExternalCallbackLocationViewModel : ViewModelBase
    {
        private string _filePath = string.Empty;

        public string FilePath
        {
            get => _filePath;
            set => SetProperty(ref _filePath, value ?? string.Empty);
        }
    }

    /// <summary>
    /// The command-line arguments the program is run with.
    /// </summary>
    public sealed partial class RunExternalCallbackArgumentsViewModel : ViewModelBase
    {
        private string _arguments = string.Empty;

        public string Arguments
        {
            get => _arguments;
            set => SetProperty(ref _arguments, value ?? string.Empty);
        }
    }
}
