namespace Dorsavia.Patterns
{
    /// <summary>
    /// Implementations return an int result from Execute.
    /// </summary>
    public interface ICommand
    {
        /// <summary>
        /// Execute the command in implementing object
        /// </summary>
        /// <returns>Result value of the command</returns>
        int Execute();
    }
}
