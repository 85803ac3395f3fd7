/*
 * Lets any number of publishers and subscribers share typed event streams without knowing of each
 * other. The stream for each event type is created lazily the first time it is requested or
 * published to.
 */
using System;
using System.Collections.Concurrent;
using System.Reactive.Subjects;
using Velbebex.Common.Types.Events;

namespace Velbebex.Services.EventPublishers
{
    /// <summary>
    /// One subject per event type.
    /// </summary>
    public sealed class EventPublisher : IEventPublisher
    {
        private readonly ConcurrentDictionary<Type, object> _subjects = new ConcurrentDictionary<Type, object>();

        /// <inheritdoc />
        public IObservable<TEvent> GetEvent<TEvent>() => Subject<TEvent>();

        /// <inheritdoc />
        public void Publish<TEvent>(TEvent sampleEvent) => Subject<TEvent>().OnNext(sampleEvent);

        private ISubject<TEvent> Subject<TEvent>()
        {
            // Keyed by typeof(TEvent), so the cast back always matches. Synchronize serialises
            // OnNext calls from different threads. A plain Subject replays nothing, so subscribers
            // only get events published after they subscribe.
            return (ISubject<TEvent>)_subjects.GetOrAdd(typeof(TEvent), type => System.Reactive.Subjects.Subject.Synchronize(new Subject<TEvent>()));
        }
    }
}
