using System;
using System.Windows.Input;

namespace Velbebex.ViewModels.Measurements
{
    /// <summary>
    /// The commands of area 26's view models (measurements, masks, maths channels, references, deep measure,
    /// notes, spectrum, actions): run an action with the command parameter, when the condition (if any) allows it.
    /// </summary>
    internal sealed class AreaCommand : ICommand
    {
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;

        public AreaCommand(Action execute, Func<bool> canExecute = null)
            : this(_ => execute(), canExecute == null ? (Func<object, bool>)null : _ => canExecute())
        {
        }

        public AreaCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged;

        public bool CanExecute(object parameter) => _canExecute?.Invoke(parameter) ?? true;

        public void Execute(object parameter)
        {
            if (CanExecute(parameter))
                _execute(parameter);
        }

        /// <summary>Tells the views that <see cref="CanExecute"/> may give another answer.</summary>
        public void RaiseCanExecuteChanged() => CanExecuteChanged?.Invoke(this, EventArgs.Empty);
    }
}
