namespace Tekla.WPF.Composition
{
    using System;

    /// <summary>
    /// Observer interface for command execution
    /// </summary>
    public interface ICommandObserver
    {
        /// <summary>
        /// Notify observers that the command will be executed.
        /// </summary>
        /// <param name="commandName">Wanted command name.</param>
        /// <param name="parameterType">Parameter type</param>
        /// <param name="parameter">Command parameter.</param>
        void Executing(string commandName, Type parameterType, object parameter);

        /// <summary>
        /// Notify observers that the command has been executed.
        /// </summary>
        /// <param name="commandName">Wanted command name.</param>
        /// <param name="parameterType">Parameter type</param>
        /// <param name="parameter">Command parameter.</param>
        void Executed(string commandName, Type parameterType, object parameter);

        /// <summary>
        /// Notify observers that the wanted command is not available.
        /// </summary>
        /// <param name="commandName">Wanted command name.</param>
        /// <param name="parameterType">Parameter type</param>
        void HandlerMissing(string commandName, Type parameterType);
    }
}
