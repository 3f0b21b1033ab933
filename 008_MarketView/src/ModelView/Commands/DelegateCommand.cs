using System;
using System.Windows.Input;

namespace ModelView.Commands
{
    /// <summary>
    /// A command that runs a delegate, for view-model properties bound in XAML.
    /// </summary>
    public class DelegateCommand : ICommand
    {
        readonly Action<object> execute;
        readonly Func<object, bool> canExecute;
        readonly bool isAutomaticRequeryDisabled;
        readonly bool executeOnlyWhenEnabled;

        /// <param name="canExecute">Null means always enabled.</param>
        /// <param name="isAutomaticRequeryDisabled">When false, CanExecuteChanged follows
        /// CommandManager.RequerySuggested.</param>
        /// <param name="executeOnlyWhenEnabled">When true, Execute does nothing while CanExecute
        /// is false.</param>
        public DelegateCommand(Action<object> execute, Func<object, bool> canExecute = null,
            bool isAutomaticRequeryDisabled = false, bool executeOnlyWhenEnabled = true)
        {
            this.execute = execute ?? throw new ArgumentNullException(nameof(execute));
            this.canExecute = canExecute;
            this.isAutomaticRequeryDisabled = isAutomaticRequeryDisabled;
            this.executeOnlyWhenEnabled = executeOnlyWhenEnabled;
        }

        public event EventHandler CanExecuteChanged
        {
            add
            {
                if (!isAutomaticRequeryDisabled)
                    CommandManager.RequerySuggested += value;
            }
            remove
            {
                if (!isAutomaticRequeryDisabled)
                    CommandManager.RequerySuggested -= value;
            }
        }

        public bool CanExecute(object parameter) => canExecute == null || canExecute(parameter);

        public void Execute(object parameter)
        {
            if (executeOnlyWhenEnabled && !CanExecute(parameter))
                return;
            execute(parameter);
        }
    }
}
