using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using NorleFen.Table;
using Velbebex.Common.Types.DataPresentation;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    /// The columns of a decode table, each shown or hidden.
    /// </summary>
    public sealed partial class SerialDecodingFieldsViewModel : ViewModelBase
    {
        public SerialDecodingFieldsViewModel(IEnumerable<SerialDecodingFieldItemViewModel> fields)
        {
            Fields = new ObservableCollection<SerialDecodingFieldItemViewModel>(fields);
        }

        public ObservableCollection<SerialDecodingFieldItemViewModel> Fields { get; }
    }

    /// <summary>
    /// One column of a decode table: its key (a plug-in's column, or the key of the table's own), its heading,
    /// and whether it is shown, which the table's view follows.
    /// </summary>
    public sealed partial class SerialDecodingFieldItemViewModel : ViewModelBase, ITableColumn, IColumnEnabledDescriptor
    {
        private bool _isEnabled;

        public SerialDecodingFieldItemViewModel(string key, string name, bool isEnabled)
        {
            Key = key;
            Name = name;
            _isEnabled = isEnabled;
        }

        /// <inheritdoc />
        public event Action<bool> EnabledChanged;

        public string Key { get; }

        public string Name { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (SetProperty(ref _isEnabled, value))
                    EnabledChanged?.Invoke(value);
            }
        }

        string ITableColumn.DisplayName => Name;

        /// <summary>The start time to the right, as numbers are; the rest to the left.</summary>
        TextAlignment ITableColumn.Alignment => Key == SerialDecodingTableViewModel.StartTimeColumn ? TextAlignment.Right : TextAlignment.Left;

        IColumnEnabledDescriptor ITableColumn.EnabledDescriptor => this;
    }
}
