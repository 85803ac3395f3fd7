using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Collections.Specialized;
using System.ComponentModel;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.Common.Types.Collections
{
    /// <summary>
    /// A list of view models that the views follow: it tells of its changes on the main thread.
    /// </summary>
    public interface ISynchronizedCollection<out T> : IReadOnlyList<T>, INotifyCollectionChanged, INotifyPropertyChanged
    {
    }

    /// <summary>
    /// A list whose changes, wherever they are made, are told on the main thread through the
    /// synchronizer (at once when there is none).
    /// </summary>
    public class SynchronizedObservableCollection<T> : ObservableCollection<T>, ISynchronizedCollection<T>
    {
        private readonly ISynchronizer _synchronizer;

        public SynchronizedObservableCollection(ISynchronizer synchronizer)
        {
            _synchronizer = synchronizer;
        }

        /// <inheritdoc />
        protected override void OnCollectionChanged(NotifyCollectionChangedEventArgs e)
        {
            if (_synchronizer == null)
            {
                base.OnCollectionChanged(e);
            }
            else
            {
                _synchronizer.InvokeOnMainThread(() => base.OnCollectionChanged(e));
            }
        }

        /// <inheritdoc />
        protected override void OnPropertyChanged(PropertyChangedEventArgs e)
        {
            if (_synchronizer == null)
            {
                base.OnPropertyChanged(e);
            }
            else
            {
                _synchronizer.InvokeOnMainThread(() => base.OnPropertyChanged(e));
            }
        }
    }
}
