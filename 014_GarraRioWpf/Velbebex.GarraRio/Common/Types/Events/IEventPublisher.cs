using System;

namespace Velbebex.Common.Types.Events
{
    /// <summary>
    /// Carries events between parts that do not know each other, one stream per event type.
    /// </summary>
    public interface IEventPublisher
    {
        /// <summary>
        /// The events of type <typeparamref name="TEvent"/> published from now on.
        /// </summary>
        IObservable<TEvent> GetEvent<TEvent>();

        /// <summary>
        /// Sends <paramref name="sampleEvent"/> to the subscribers of its type.
        /// </summary>
        void Publish<TEvent>(TEvent sampleEvent);
    }
}
