using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs.File;

namespace Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems.Options.ExportDecoder
{
    /// <summary>
    /// The file an export action writes the decoders' data to.
    /// </summary>
    public sealed partial class ExportDecoderCallbackLocationViewModel : CallbackFilePathViewModelBase
    {
        protected override FileDialogViewModelBase CreateDialog(Action<IReadOnlyList<string>> chosen) =>
            new ExportDecoderActionDialogViewModel(chosen);
    }

    /// <summary>
    /// The serial decoders whose data an export action writes, chosen among those the program decodes with.
    /// </summary>
    public sealed partial class ExportDecoderCallbackSourcesViewModel : ViewModelBase
    {
        internal ExportDecoderCallbackSourcesViewModel(IEnumerable<string> decoders)
        {
            Sources = new ObservableCollection<ExportDecoderSourceViewModel>(decoders.Select(name => new ExportDecoderSourceViewModel(name)));
        }

        public ObservableCollection<ExportDecoderSourceViewModel> Sources { get; }

        public IReadOnlyList<string> SelectedSources => Sources.Where(source => source.IsSelected).Select(source => source.Name).ToList();
    }

    /// <summary>A decoder an export action can write.</summary>
    public sealed partial class ExportDecoderSourceViewModel : ViewModelBase
    {
        private bool _isSelected;

        internal ExportDecoderSourceViewModel(string name)
        {
            Name = name;
        }

        public string Name { get; }

        public bool IsSelected
        {
            get => _isSelected;
            set => SetProperty(ref _isSelected, value);
        }
    }
}
