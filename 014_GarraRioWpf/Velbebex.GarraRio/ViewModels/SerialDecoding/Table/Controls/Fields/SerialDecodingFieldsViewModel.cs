using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.SerialDecoding.Table.Controls.Fields
{
    /// <summary>
    /// The columns a decode table can show, each shown or hidden.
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
    /// and whether it is shown.
    /// </summary>
    public sealed partial class SerialDecodingFieldItemViewModel : ViewModelBase
    {
        private readonly Action _changed;
        private bool _isEnabled;

        /// <param name="changed">Called when the column is shown or hidden.</param>
        public SerialDecodingFieldItemViewModel(string key, string name, bool isEnabled, Action changed)
        {
            Key = key;
            Name = name;
            _isEnabled = isEnabled;
            _changed = changed;
        }

        public string Key { get; }

        public string Name { get; }

        public bool IsEnabled
        {
            get => _isEnabled;
            set
            {
                if (SetProperty(ref _isEnabled, value))
                    _changed();
            }
        }
    }
}
