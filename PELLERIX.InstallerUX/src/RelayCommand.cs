using System;
using System.Windows.Input;

namespace PELLERIX.InstallerUX
{
    /// <summary>
    /// A command that runs a delegate; without a predicate it can always run. WPF asks
    /// CanExecute again whenever the CommandManager suggests it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        public RelayCommand(Action<object> execute)
            : this(execute, null)
        {
        }

        public RelayCommand(Action<object> execute, Predicate<object> canExecute)
        {
            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return canExecute == null || canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            execute(parameter);
        }

        private readonly Action<object> execute;
        private readonly Predicate<object> canExecute;
    }
}
