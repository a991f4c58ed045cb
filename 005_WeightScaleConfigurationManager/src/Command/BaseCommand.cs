/*
 * Wraps an action and an optional can-execute predicate as a WPF ICommand, so bindings can run
 * view-model code. Enabled-state updates come from CommandManager.RequerySuggested, not from the
 * command itself.
 */
using System;
using System.Windows.Input;

namespace WeightScaleConfigurationManager.Command {
    public class BaseCommand : ICommand {

        private System.Predicate<object> _canExecute;
        private Action<object> _executeAction;


        public BaseCommand(Action<object> action) : this(null, action) {

        }

        public BaseCommand(Predicate<object> canExecute, Action<object> action) {
            _canExecute = canExecute;
            _executeAction = action;
        }
        public bool CanExecute(object parameter) {
            // With no predicate, the command is always enabled.
            if (_canExecute == null) return true;
            return _canExecute(parameter);
        }
        public event EventHandler CanExecuteChanged {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }
        public void Execute(object parameter) {
            if (_executeAction != null)
                _executeAction(parameter);
        }
    }
}
