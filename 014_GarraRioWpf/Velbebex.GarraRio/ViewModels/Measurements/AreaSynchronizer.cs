using System;
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// Brings the model's events (a buffer captured on the device's thread) to the views' thread, through the
    /// program's synchronizer when one is registered, else runs the work where it is.
    /// </summary>
    internal static class AreaSynchronizer
    {
        public static void OnMainThread(Action action)
        {
            if (VelbebexIoC.Default.IsRegistered<ISynchronizer>())
                VelbebexIoC.Default.Resolve<ISynchronizer>().InvokeOnMainThread(action);
            else
                action();
        }
    }
}
