/*
 * A XAML markup extension that is itself the ICommand. Its Execute text is compiled into a
 * delegate with the signature void Invoke(dynamic Parameter), and ICommand.Execute runs that
 * delegate with the command parameter.
 */
namespace Tekla.WPF.Code
{
    using System;
    using System.Windows;
    using System.Windows.Input;
    using System.Windows.Markup;

    [MarkupExtensionReturnType(typeof(ICommand))]
    [Localizability(LocalizationCategory.NeverLocalize)]
    [ContentProperty(nameof(Command.Execute))]
    public sealed class Command : MarkupExtension, ICommand
    {
        private string executeCode;
        private Evaluator executeEvaluator;

        /// <summary>
        /// All Command instances share this compiler, so identical snippet text compiles once. The
        /// body template appends a semicolon, making the snippet one statement.
        /// </summary>
        static readonly Compiler<Evaluator> Compiler = new Compiler<Evaluator>
        {
            Signature = "void Invoke(dynamic Parameter)",
            MethodBody = "{0};"
        };

        private delegate void Evaluator(object Parameter);

        public Command()
        {
        }

        public Command(string executeCode)
        {
            Execute = executeCode;
        }

        public override object ProvideValue(IServiceProvider serviceProvider)
        {
            return this;
        }

        bool ICommand.CanExecute(object parameter)
        {
            // The command is executable only when compilation produced a delegate. Blank or
            // failing code leaves it null.
            return executeEvaluator != null;
        }

        void ICommand.Execute(object parameter)
        {
            if (executeEvaluator != null)
                executeEvaluator(parameter);
        }

        public string Execute
        {
            get { return executeCode; }
            // The text is stored before compiling, so the getter returns it even when compilation
            // fails.
            set { executeEvaluator = Compiler.Compile(this, executeCode = value); }
        }

        event EventHandler ICommand.CanExecuteChanged
        {
            add => CommandManager.RequerySuggested += value;
            remove => CommandManager.RequerySuggested -= value;
        }
    }
}
