using System;
using System.Windows.Input;

namespace Velbebex.ViewModels.ChannelOptions
{
    /// <summary>
    /// A command of the channel, timebase, trigger and generator view models: runs an action with the
    /// command's parameter, while its predicate allows.
    /// </summary>
    internal sealed class RelayCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public RelayCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public RelayCommand(Action execute, Func<bool> canExecute = null)
            : this(parameter => execute(), canExecute == null ? (Func<object, bool>)null : parameter => canExecute())
        {
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        /// <summary>Tells the views to ask <see cref="CanExecute"/> again.</summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
