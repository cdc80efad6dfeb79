namespace Tekla.WPF.Commands
{
    using System;
    using System.Windows.Input;

    /// <summary>
    /// A command that calls the given delegates. Without a predicate it can always execute.
    /// WPF asks again whether it can execute whenever the command manager suggests it.
    /// </summary>
    public class RelayCommand : RelayCommand<object>
    {
        public RelayCommand(Action<object> execute, Predicate<object> canExecute = null)
            : base(execute, canExecute)
        {
        }
    }

    /// <summary>
    /// A command whose parameter is of type <typeparamref name="T"/>.
    /// </summary>
    public class RelayCommand<T> : ICommand
    {
        private readonly Action<T> execute;
        private readonly Predicate<T> canExecute;

        public RelayCommand(Action<T> execute, Predicate<T> canExecute = null)
        {
            if (execute == null)
                throw new ArgumentNullException("execute");

            this.execute = execute;
            this.canExecute = canExecute;
        }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        /// <summary>
        /// A parameter of another type, such as the placeholder WPF puts in the data context of a
        /// removed item container, cannot execute.
        /// </summary>
        public bool CanExecute(object parameter)
        {
            return this.canExecute == null || (parameter == null || parameter is T) && this.canExecute((T)parameter);
        }

        public void Execute(object parameter)
        {
            this.execute((T)parameter);
        }
    }
}
