using System;
using System.Collections.Generic;
using System.Reactive.Subjects;
using NorleFen.Reactive.Options;

namespace Velbebex.Helpers.Reactive.Options
{
    /// <summary>
    /// A value that others follow: a subscriber gets the value now, then each new one; with
    /// <c>distinct</c> a value equal to the one held is not told again.
    /// </summary>
    public sealed class ValueOption<T> : IValueOption<T>
    {
        private readonly BehaviorSubject<T> _value;
        private readonly bool _distinct;

        public ValueOption(T initialValue, bool distinct)
        {
            _value = new BehaviorSubject<T>(initialValue);
            _distinct = distinct;
        }

        /// <inheritdoc />
        public T CurrentValue
        {
            get => _value.Value;
            set
            {
                if (!_distinct || !EqualityComparer<T>.Default.Equals(_value.Value, value))
                {
                    _value.OnNext(value);
                }
            }
        }

        /// <inheritdoc />
        public IDisposable Subscribe(IObserver<T> observer) => _value.Subscribe(observer);

        /// <inheritdoc />
        public void Dispose()
        {
            _value.OnCompleted();
            _value.Dispose();
        }
    }
}
