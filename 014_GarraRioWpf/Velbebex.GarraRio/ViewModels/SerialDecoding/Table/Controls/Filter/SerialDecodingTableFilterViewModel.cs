using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.Common.Types;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Filter
{
    /// <summary>
    /// A decode table's filter: the table shows the rows that every item lets through.
    /// </summary>
    public sealed partial class SerialDecodingTableFilterViewModel : ViewModelBase
    {
        private readonly Action _changed;

        /// <param name="columns">The table's columns, any of which a filter item may test.</param>
        /// <param name="changed">Called when an item is added, updated or removed.</param>
        public SerialDecodingTableFilterViewModel(IReadOnlyList<SerialDecodingFieldItemViewModel> columns, Action changed)
        {
            _changed = changed;
            AddFilter = new SerialDecodingTableFilterAddViewModel(this, columns);
        }

        public ObservableCollection<SerialDecodingTableFilterItemViewModel> Items { get; } = new ObservableCollection<SerialDecodingTableFilterItemViewModel>();

        /// <summary>The item being set up, to add.</summary>
        public SerialDecodingTableFilterAddViewModel AddFilter { get; }

        internal void Add(SerialDecodingTableFilterItemViewModel item)
        {
            Items.Add(item);
            _changed();
        }

        internal void Remove(SerialDecodingTableFilterItemViewModel item)
        {
            Items.Remove(item);
            _changed();
        }

        internal void Apply() => _changed();
    }

    /// <summary>
    /// A filter's test, as its column, operator and query views set it up: a column's value compared with the
    /// query.
    /// </summary>
    public abstract partial class SerialDecodingTableFilterSetupViewModelBase : ViewModelBase
    {
        private SerialDecodingFieldItemViewModel _column;
        private ComparisonKind _operator;
        private string _query;

        protected SerialDecodingTableFilterSetupViewModelBase(SerialDecodingTableFilterViewModel filter, IReadOnlyList<SerialDecodingFieldItemViewModel> columns)
        {
            Filter = filter;
            Columns = columns;
        }

        public IReadOnlyList<SerialDecodingFieldItemViewModel> Columns { get; }

        public SerialDecodingFieldItemViewModel Column
        {
            get => _column;
            set
            {
                SetProperty(ref _column, value);
                SetUpChanged();
            }
        }

        public IReadOnlyList<ComparisonKind> Operators { get; } = (ComparisonKind[])Enum.GetValues(typeof(ComparisonKind));

        public ComparisonKind Operator
        {
            get => _operator;
            set => SetProperty(ref _operator, value);
        }

        public string Query
        {
            get => _query;
            set
            {
                SetProperty(ref _query, value);
                SetUpChanged();
            }
        }

        protected SerialDecodingTableFilterViewModel Filter { get; }

        /// <summary>A test has its column and its query.</summary>
        protected bool IsSetUp => Column != null && !string.IsNullOrEmpty(Query);

        protected abstract void SetUpChanged();
    }

    /// <summary>
    /// The filter item being set up; <see cref="Add"/> adds it to the filter.
    /// </summary>
    public sealed partial class SerialDecodingTableFilterAddViewModel : SerialDecodingTableFilterSetupViewModelBase
    {
        private readonly RelayCommand _add;

        public SerialDecodingTableFilterAddViewModel(SerialDecodingTableFilterViewModel filter, IReadOnlyList<SerialDecodingFieldItemViewModel> columns)
            : base(filter, columns)
        {
            _add = new RelayCommand(() => AddItem(), () => IsSetUp);
        }

        public ICommand Add => _add;

        protected override void SetUpChanged() => _add?.NotifyCanExecuteChanged();

        private void AddItem()
        {
            Filter.Add(new SerialDecodingTableFilterItemViewModel(Filter, Columns) { Column = Column, Operator = Operator, Query = Query });
            Query = null;
        }
    }

    /// <summary>
    /// One test of the filter; edited in its view, it takes effect with <see cref="Update"/>.
    /// </summary>
    public sealed partial class SerialDecodingTableFilterItemViewModel : SerialDecodingTableFilterSetupViewModelBase
    {
        private readonly RelayCommand _update;

        public SerialDecodingTableFilterItemViewModel(SerialDecodingTableFilterViewModel filter, IReadOnlyList<SerialDecodingFieldItemViewModel> columns)
            : base(filter, columns)
        {
            _update = new RelayCommand(() => Filter.Apply(), () => IsSetUp);
            Remove = new RelayCommand(() => Filter.Remove(this));
        }

        public ICommand Update => _update;

        public ICommand Remove { get; }

        protected override void SetUpChanged() => _update?.NotifyCanExecuteChanged();
    }
}
