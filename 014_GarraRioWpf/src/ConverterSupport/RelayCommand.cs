/*
 * Adapts a RoutedEventHandler and an optional predicate to ICommand: Execute calls the handler and
 * CanExecute asks the predicate, while the owner must call RaiseCanExecuteChanged itself when the
 * predicate's answer may have changed.
 */
using System;
using System.Windows;
using System.Windows.Input;

namespace ConverterSupport
{
    internal sealed class RelayCommand : ICommand
    {
        private readonly RoutedEventHandler execute;
        private readonly Func<bool> canExecute;
        public event EventHandler CanExecuteChanged;

        public RelayCommand(RoutedEventHandler handler, Func<bool> predicate = null)
        {
            execute = handler;
            canExecute = predicate;
        }

        public bool CanExecute(object parameter)
        {
            // With no predicate the command is always enabled.
            return canExecute != null ? canExecute() : true;
        }

        public void RaiseCanExecuteChanged()
        {
            if (CanExecuteChanged != null)
            {
                CanExecuteChanged(this, EventArgs.Empty);
            }
        }

        public void Execute(object parameter)
        {
            var handler = execute;
            if ((handler != null) == true)
            {
                // The command parameter is ignored; the handler receives a null sender and new,
                // empty RoutedEventArgs.
                handler(null, new RoutedEventArgs());
            }
        }
    }
}
