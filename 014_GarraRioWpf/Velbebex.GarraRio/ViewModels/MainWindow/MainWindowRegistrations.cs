using Velbebex.GarraRio;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The model's objects the main window's view models resolve: the device controller the model's bootstrap
    /// made, and its scope model.
    /// </summary>
    public static class MainWindowRegistrations
    {
        public static void Register()
        {
            VelbebexIoC.Default.Register<DeviceController>().Factory(type => Velbebex.GarraRio.Bootstrap.Result.DeviceController);
            VelbebexIoC.Default.Register<ScopeModel>().Factory(type => Velbebex.GarraRio.Bootstrap.Result.DeviceController.ScopeModel);
        }
    }
}
