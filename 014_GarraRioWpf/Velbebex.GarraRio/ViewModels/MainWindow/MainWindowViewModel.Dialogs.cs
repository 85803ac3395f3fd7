using Velbebex.MVVM.IoC;
using Velbebex.Services.Dialogs;
using Velbebex.ViewModels.Dialogs;
using Velbebex.ViewModels.Settings;

namespace Velbebex.ViewModels.MainWindow
{
    /// <summary>
    /// The dialogs in the main window: a tool pressed opens its dialog in the lightbox, through the dialog
    /// service or as a utility view of the main viewport grid.
    /// </summary>
    public sealed partial class MainWindowViewModel
    {
        private ToolDialogs _toolDialogs;

        public ToolDialogs ToolDialogs => _toolDialogs ?? (_toolDialogs = new ToolDialogs(DeviceController,
            () => VelbebexIoC.Default.Resolve<IDialogService>(), ShowLightbox, VelbebexIoC.Default.Resolve<SettingsStore>(),
            (type, create) => MainViewportGrid.ShowUtility(type, create)));
    }
}
