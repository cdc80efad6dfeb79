namespace Tekla.WPF.Composition
{
    using System;
    using System.ComponentModel.Composition.Hosting;
    using System.Windows.Input;

    /// <summary>
    /// A command that runs through <see cref="CommandRouter"/> in the container it is given. It
    /// can execute while a handler of its name exists for the parameter.
    /// </summary>
    public class CompositionCommand : ICommand
    {
        private readonly Func<ExportProvider> container;

        public CompositionCommand(string name, Type parameterType, Func<ExportProvider> container)
        {
            this.Name = name;
            this.ParameterType = parameterType;
            this.container = container;
        }

        public string Name { get; private set; }

        public Type ParameterType { get; private set; }

        public event EventHandler CanExecuteChanged
        {
            add { CommandManager.RequerySuggested += value; }
            remove { CommandManager.RequerySuggested -= value; }
        }

        public bool CanExecute(object parameter)
        {
            return CommandRouter.CanExecute(this.container(), this.Name, this.ParameterType, parameter);
        }

        public void Execute(object parameter)
        {
            CommandRouter.Execute(this.container(), this.Name, this.ParameterType, parameter);
        }
    }
}
