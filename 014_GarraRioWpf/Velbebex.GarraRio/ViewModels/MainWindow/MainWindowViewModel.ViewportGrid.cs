using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The scope display the main window shows: its viewport grid of graphs and utility views.
    /// </summary>
    public sealed partial class MainWindowViewModel
    {
        public MainViewportGridViewModel MainViewportGrid => VelbebexIoC.Default.Resolve<MainViewportGridViewModel>();
    }
}
