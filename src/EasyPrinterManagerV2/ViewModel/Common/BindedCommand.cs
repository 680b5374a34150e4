using System;
using System.Windows.Input;

namespace EasyPrinterManagerV2.ViewModel.Common
{
    /// <summary>
    /// A command built from the action it runs and the check that tells whether it can run.
    /// </summary>
    public class BindedCommand : ICommand
    {
        #region Members
        private readonly Action<object> _execute;
        private readonly Func<object, bool> _canExecute;
        #endregion

        #region Constructors

        /// <summary>
        /// Constructor to create <see cref="BindedCommand"/> objects
        /// </summary>
        /// <param name="execute">The action the command runs</param>
        /// <param name="canExecute">Tells whether the command can run</param>
        public BindedCommand(Action<object> execute, Func<object, bool> canExecute)
        {
            _execute = execute;
            _canExecute = canExecute;
        }

        #endregion

        #region ICommand

        /// <summary>
        /// WPF asks again whether the command can run whenever it requeries its commands.
        /// </summary>
        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return _canExecute(parameter);
        }

        public void Execute(object parameter)
        {
            _execute(parameter);
        }

        #endregion
    }
}
