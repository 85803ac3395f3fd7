using CommunityToolkit.Mvvm.Input;
using System.Collections.Generic;
using System.Linq;
using System.Windows.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Dialogs;

namespace Velbebex.ViewModels.Settings.Shortcuts
{
    /// <summary>
    /// The keyboard shortcuts, by category: each action the program offers a shortcut for, with the key
    /// combination the user gave it (kept for the next start) or its default. One combination starts one
    /// action only.
    /// </summary>
    public sealed partial class ShortcutsSettingsViewModel : ViewModelBase
    {
        internal const string ShortcutKey = "Shortcut.";

        public ShortcutsSettingsViewModel(SettingsStore settings, IEnumerable<ShortcutDefinition> definitions)
        {
            Settings = settings;
            Categories = definitions
                .GroupBy(definition => definition.CategoryResourceId)
                .Select(group => new ShortcutsCategoryViewModel(group.Key, group.Select(definition => new ShortcutsItemViewModel(definition, this))))
                .ToList();
            ResetCommand = new RelayCommand(() =>
            {
                foreach (var item in Items)
                {
                    item.Reset();
                }
            });
        }

        public IReadOnlyList<ShortcutsCategoryViewModel> Categories { get; }

        /// <summary>
        /// Gives every action its default combination back.
        /// </summary>
        public ICommand ResetCommand { get; }

        internal SettingsStore Settings { get; }

        private IEnumerable<ShortcutsItemViewModel> Items => Categories.SelectMany(category => category.Items);

        /// <summary>
        /// The action <paramref name="keyCombination"/> starts; null for none.
        /// </summary>
        public string FindAction(string keyCombination)
        {
            return Items.FirstOrDefault(item => item.KeyCombination == keyCombination)?.ActionId;
        }

        internal bool IsTaken(string keyCombination, ShortcutsItemViewModel except)
        {
            return !string.IsNullOrEmpty(keyCombination) && Items.Any(item => item != except && item.KeyCombination == keyCombination);
        }
    }

    /// <summary>
    /// An action the program offers a shortcut for.
    /// </summary>
    public sealed class ShortcutDefinition
    {
        public ShortcutDefinition(string categoryResourceId, string actionId, string defaultKeyCombination)
        {
            CategoryResourceId = categoryResourceId;
            ActionId = actionId;
            DefaultKeyCombination = defaultKeyCombination;
        }

        public string CategoryResourceId { get; }

        /// <summary>
        /// The action's name; also the key of its label among the program's texts.
        /// </summary>
        public string ActionId { get; }

        /// <summary>
        /// The combination, as the keyboard service writes it (e.g. "Ctrl+S"); empty for none.
        /// </summary>
        public string DefaultKeyCombination { get; }
    }

    /// <summary>
    /// A category of shortcuts.
    /// </summary>
    public sealed partial class ShortcutsCategoryViewModel : ViewModelBase
    {
        public ShortcutsCategoryViewModel(string nameResourceId, IEnumerable<ShortcutsItemViewModel> items)
        {
            NameResourceId = nameResourceId;
            Items = items.ToList();
        }

        public string NameResourceId { get; }

        public IReadOnlyList<ShortcutsItemViewModel> Items { get; }
    }

    /// <summary>
    /// An action's shortcut. A combination another action has is refused, and <see cref="HasConflict"/> says
    /// so until a free one is given.
    /// </summary>
    public sealed partial class ShortcutsItemViewModel : ViewModelBase
    {
        private readonly ShortcutDefinition _definition;
        private readonly ShortcutsSettingsViewModel _owner;
        private bool _hasConflict;

        internal ShortcutsItemViewModel(ShortcutDefinition definition, ShortcutsSettingsViewModel owner)
        {
            _definition = definition;
            _owner = owner;
        }

        public string ActionId => _definition.ActionId;

        public string KeyCombination
        {
            get => _owner.Settings.GetValue(ShortcutsSettingsViewModel.ShortcutKey + ActionId, _definition.DefaultKeyCombination);
            set
            {
                value = value ?? string.Empty;
                HasConflict = _owner.IsTaken(value, this);
                if (HasConflict || value == KeyCombination)
                {
                    return;
                }

                _owner.Settings.SetValue(ShortcutsSettingsViewModel.ShortcutKey + ActionId, value);
                RaisePropertyChanged();
            }
        }

        public bool HasConflict
        {
            get => _hasConflict;
            private set => SetProperty(ref _hasConflict, value);
        }

        internal void Reset()
        {
            _owner.Settings.SetValue(ShortcutsSettingsViewModel.ShortcutKey + ActionId, null);
            HasConflict = false;
            RaisePropertyChanged(nameof(KeyCombination));
        }
    }
}
