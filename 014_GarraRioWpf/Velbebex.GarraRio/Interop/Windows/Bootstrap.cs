using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.Services.Keyboard;

namespace Velbebex.Interop.Windows
{
    /// <summary>
    /// Registers the services over the operating system's input.
    /// </summary>
    public static class Bootstrap
    {
        /// <summary>
        /// Registers the keyboard shortcuts' service, which the main and full-screen windows hand
        /// their keys to.
        /// </summary>
        public static void RegisterTypes()
        {
            VelbebexIoC.Default.Register<IKeyboardService, KeyboardService>();
        }
    }
}
