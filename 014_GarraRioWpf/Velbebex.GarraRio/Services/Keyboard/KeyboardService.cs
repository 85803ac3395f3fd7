using System;
using System.Collections.Concurrent;
using System.Collections.Generic;
using System.Reactive.Disposables;
using System.Windows.Input;
using Velbebex.MVVM.Interfaces;

namespace Velbebex.Services.Keyboard
{
    /// <summary>
    /// The keyboard shortcuts: a key combination, matched whatever its letters' case, runs the
    /// command registered last for it, when that command can run now.
    /// </summary>
    public sealed class KeyboardService : IKeyboardService
    {
        private readonly ConcurrentDictionary<string, ICommand> _shortcuts = new ConcurrentDictionary<string, ICommand>(StringComparer.OrdinalIgnoreCase);

        /// <inheritdoc />
        public bool HandleKeySequence(string keySequence)
        {
            if (string.IsNullOrEmpty(keySequence) || !_shortcuts.TryGetValue(keySequence, out ICommand command) || !command.CanExecute(null))
            {
                return false;
            }

            command.Execute(null);
            return true;
        }

        /// <inheritdoc />
        public IDisposable RegisterShortcut(string keySequence, ICommand command)
        {
            _shortcuts[keySequence] = command;
            return Disposable.Create(() => ((ICollection<KeyValuePair<string, ICommand>>)_shortcuts).Remove(new KeyValuePair<string, ICommand>(keySequence, command)));
        }
    }
}
