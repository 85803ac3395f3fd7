using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.Linq;
using System.Windows.Input;
using CommunityToolkit.Mvvm.Input;
using Velbebex.MVVM.Base;
using Velbebex.ViewModels.Actions.ActionCallbacks.CallbackItems;

namespace Velbebex.ViewModels.Actions.ActionCallbacks
{
    /// <summary>What an action can do.</summary>
    public enum ActionCallbackType
    {
        /// <summary>Save the capture.</summary>
        Save,

        /// <summary>Write the serial decoders' data to a file.</summary>
        ExportDecoder,

        /// <summary>Run a program (only while the user allows external code).</summary>
        RunExternal,

        /// <summary>Play a sound (on Windows).</summary>
        Sound,

        /// <summary>Stop the scope.</summary>
        Stop
    }

    /// <summary>
    /// What an action does, in order, and the list its add button offers.
    /// </summary>
    public sealed partial class ActionCallbacksViewModel : ViewModelBase
    {
        private readonly ActionsViewModel _actions;

        internal ActionCallbacksViewModel(ActionsViewModel actions)
        {
            _actions = actions;
            AddItems = ((ActionCallbackType[])Enum.GetValues(typeof(ActionCallbackType)))
                .Select(type => new ActionAddCallbackItemViewModel(type, () => Add(type))).ToList();
        }

        public ObservableCollection<ActionCallbackItemViewModel> Items { get; } = new ObservableCollection<ActionCallbackItemViewModel>();

        /// <summary>The entries of the add button's popup, one a kind of callback.</summary>
        public IReadOnlyList<ActionAddCallbackItemViewModel> AddItems { get; }

        public ActionCallbackItemViewModel Add(ActionCallbackType type)
        {
            var item = new ActionCallbackItemViewModel(_actions, this, type);
            Items.Add(item);
            return item;
        }

        internal void Remove(ActionCallbackItemViewModel item)
        {
            if (Items.Remove(item))
                item.Dispose();
        }
    }

    /// <summary>An entry of the add button's popup: adds a callback of its kind.</summary>
    public sealed partial class ActionAddCallbackItemViewModel : ViewModelBase
    {
        internal ActionAddCallbackItemViewModel(ActionCallbackType type, Action add)
        {
            Type = type;
            AddCommand = new RelayCommand(add);
        }

        public ActionCallbackType Type { get; }

        public string NameResourceId => "Actions_Callback_" + Type;

        /// <summary>The callback's name, as its button shows it.</summary>
        public string Name => Velbebex.MVVM.Resources.Localizer.Text(NameResourceId);

        public ICommand AddCommand { get; }
    }
}
