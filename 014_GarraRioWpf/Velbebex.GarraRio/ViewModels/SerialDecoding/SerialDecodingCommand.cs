using System;
using System.Windows.Input;

namespace Velbebex.ViewModels.SerialDecoding
{
    /// <summary>
    /// The serial-decoding view models' commands: run an action with the command parameter, when the predicate
    /// (if any) allows it.
    /// </summary>
    internal sealed class SerialDecodingCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public SerialDecodingCommand(Action<object> execute, Func<object, bool> canExecute = null)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute == null || _canExecute(parameter);

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        /// <summary>Tells the views that <see cref="CanExecute"/> may give another answer.</summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
