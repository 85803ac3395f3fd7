using System;
using System.Windows.Input;

namespace Velbebex.MVVM.Interfaces
{
    /// <summary>
    /// The program's keyboard shortcuts: each key combination (as the views' KeyExtractor writes it,
    /// e.g. "Ctrl+Shift+S") runs the command registered for it.
    /// </summary>
    public interface IKeyboardService
    {
        /// <summary>
        /// Runs the command of <paramref name="keySequence"/>; true when one ran (the key is handled).
        /// </summary>
        bool HandleKeySequence(string keySequence);

        /// <summary>
        /// Makes <paramref name="keySequence"/> run <paramref name="command"/> until the result is disposed.
        /// </summary>
        IDisposable RegisterShortcut(string keySequence, ICommand command);
    }
}
