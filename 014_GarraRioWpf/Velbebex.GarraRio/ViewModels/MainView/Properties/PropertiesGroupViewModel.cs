using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;

namespace Velbebex.ViewModels.ViewModels.MainView.Properties
{
    /// <summary>
    /// A group of entries in the properties sheet; the sheet hides a group without entries.
    /// </summary>
    public sealed partial class PropertiesGroupViewModel : ViewModelBase
    {
        public PropertiesGroupViewModel(IEnumerable<ViewModelBase> items = null)
        {
            Items = new ObservableCollection<ViewModelBase>(items ?? Enumerable.Empty<ViewModelBase>());
            Items.CollectionChanged += (sender, e) => RaisePropertyChanged(nameof(IsVisible));
        }

        public ObservableCollection<ViewModelBase> Items { get; }

        public bool IsVisible => Items.Count > 0;
    }
}
