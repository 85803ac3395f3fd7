using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The view model of the main window, made once the bootstraps have registered the program's
    /// types. Each area adds the panels it holds in a part of its own.
    /// </summary>
    public sealed partial class MainWindowViewModel : ViewModelBase
    {
    }
}
