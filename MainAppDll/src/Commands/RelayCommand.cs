using System;
using System.Windows.Input;

namespace MainAppDll.Commands
{
    /// <summary>
    /// A command whose behaviour is given by two delegates. WPF asks CanExecute again whenever
    /// CommandManager suggests it.
    /// </summary>
    public class RelayCommand : ICommand
    {
        public Predicate<object> CanExecuteDelegate { get; set; }

        public Action<object> ExecuteDelegate { get; set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// Without a CanExecuteDelegate the command can always run.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return CanExecuteDelegate == null || CanExecuteDelegate(parameter);
        }

        public void Execute(object parameter)
        {
            ExecuteDelegate?.Invoke(parameter);
        }
    }
}
