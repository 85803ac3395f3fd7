using System;

namespace NorleFen.Reactive.Options
{
    /// <summary>
    /// A value that others follow: its value now, and each new one.
    /// </summary>
    public interface IValueOption<T> : IObservable<T>, IDisposable
    {
        T CurrentValue { get; set; }
    }
}
