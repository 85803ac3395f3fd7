/*
 * Implements the application model: Exit posts the WPF application's shutdown to the main thread
 * through a synchronizer resolved from the IoC container, while Shutdown runs the view models'
 * bootstrap shutdown directly on the calling thread.
 */
using Velbebex.MVVM.Interfaces;
using Velbebex.MVVM.IoC;
using Velbebex.ViewModels.Services.Lifetime;

namespace ConverterSupport
{
    ///// ------------------------ ApplicationModel ------------------------ /////

    internal sealed class ApplicationModel : IApplicationModel
    {
        private static ISynchronizer _sync =
            VelbebexIoC.Default.Resolve<ISynchronizer>("<unreadable-5>");

        #region Methods

        /// START Implementation of IApplicationModel

        public void Exit()
        {
            _sync.InvokeOnMainThread(() => System.
                Windows.Application.Current.Shutdown());
        }

        public void Shutdown()
        {
            Velbebex.ViewModels.Bootstrap.ShutDown();
        }

        /// END Implementation of IApplicationModel

        #endregion Methods
    }
}
