using Velbebex.MVVM.IoC;
using Velbebex.Common.Types.Events;
using Velbebex.Services.EventPublishers;
using Velbebex.Common.Types.Printing;
using Velbebex.Services.Feedback;

namespace Velbebex.Services
{
    /// <summary>
    /// Registers the services the view models and views resolve.
    /// </summary>
    public static partial class Bootstrap
    {
        /// <summary>
        /// Registers the services; the event publisher first, since the dialog service is made
        /// with it.
        /// </summary>
        public static void RegisterTypes()
        {
            VelbebexIoC.Default.Register<IEventPublisher, EventPublisher>();
            VelbebexIoC.Default.Register<IUsageTimeService, UsageTimeService>().PreCreateInstance();
            VelbebexIoC.Default.Register<IImageFactory, ImageFactory>();
        }
    }
}
