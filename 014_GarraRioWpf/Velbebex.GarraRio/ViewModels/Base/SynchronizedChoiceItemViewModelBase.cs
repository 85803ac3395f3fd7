using System;
using System.Collections.Generic;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.Base
{
    /// <summary>
    /// One choice of a group of buttons whose chosen value is kept in a source (a setting of the
    /// model): the item shows as selected while the source holds its value, and choosing it writes
    /// its value to the source, which deselects the item chosen before.
    /// </summary>
    public abstract partial class SynchronizedChoiceItemViewModelBase : ViewModelBase
    {
        private readonly RelayCommand _select;
        private bool _isSelected;
        private bool _isEnabled = true;

        protected SynchronizedChoiceItemViewModelBase(string name)
        {
            Name = name;
            _select = new RelayCommand(() =>
            {
                if (IsEnabled)
                {
                    OnSelect();
                }
            }, () => IsEnabled);
        }

        /// <summary>
        /// Tells one item from another when a group is built again.
        /// </summary>
        public Guid Guid { get; } = Guid.NewGuid();

        /// <summary>
        /// The text of the choice.
        /// </summary>
        public string Name { get; }

        /// <summary>
        /// True while the source holds this item's value.
        /// </summary>
        public bool IsSelected
        {
            get => _isSelected;
            protected set => SetProperty(ref _isSelected, value);
        }

        /// <summary>
        /// Whether the item may be chosen.
        /// </summary>
        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (SetProperty(ref _isEnabled, value))
                {
                    _select.NotifyCanExecuteChanged();
                }
            }
        }

        /// <summary>
        /// Chooses this item.
        /// </summary>
        public ICommand Select => _select;

        /// <summary>
        /// Writes this item's value to the source.
        /// </summary>
        protected abstract void OnSelect();
    }

    /// <summary>
    /// A choice of the value <see cref="Value"/> for a source that reports its value through
    /// <c>chosen</c> and takes a new one through <c>choose</c>.
    /// </summary>
    public partial class SynchronizedChoiceItemViewModel<T> : SynchronizedChoiceItemViewModelBase
    {
        private readonly Action<T> _choose;

        public SynchronizedChoiceItemViewModel(string name, T value, IObservable<T> chosen, Action<T> choose)
            : base(name)
        {
            Value = value;
            _choose = choose;
            ShouldDispose(chosen.Subscribe(current => IsSelected = EqualityComparer<T>.Default.Equals(current, value)));
        }

        /// <summary>
        /// The value this item stands for.
        /// </summary>
        public T Value { get; }

        /// <inheritdoc />
        protected override void OnSelect() => _choose(Value);
    }
}
