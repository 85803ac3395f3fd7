using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Viewports.MainViewportGrid;

namespace Velbebex.ViewModels.Viewports
{
    /// <summary>
    /// The scope display, one for the program, over the scope model the model's bootstrap made: the main window
    /// holds it, and the tools that show a view of their own ask it to.
    /// </summary>
    public static class ViewportsRegistrations
    {
        public static void Register()
        {
            VelbebexIoC.Default.Register<MainViewportGridViewModel>()
                .Factory(type => new MainViewportGridViewModel(Velbebex.GarraRio.Bootstrap.Result.DeviceController.ScopeModel));
        }
    }
}
