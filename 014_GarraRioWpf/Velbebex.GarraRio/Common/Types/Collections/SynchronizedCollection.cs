using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list of view models that the views follow: it tells of its changes on the main thread.
    /// </summary>
    public interface ISynchronizedCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    /// <summary>
    /// The list behind an <see cref="ISynchronizedCollection{T}"/>: its owner changes it on the main thread
    /// (the waveform navigator observes its buffers there), so its changes are told where they are made.
    /// </summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>, ISynchronizedCollection<T>
    {
    }
}
