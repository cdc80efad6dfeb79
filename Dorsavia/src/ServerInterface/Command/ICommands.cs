using System.ServiceModel;

using Dorsavia.Patterns;

using Dorsavia.Commands;

namespace Dorsavia.ServerInterface.Command
{
    /// <summary>
    /// Service contract for executing commands.
    /// </summary>
    [ServiceContract]
    public interface ICommands
    {
        /// <summary>
        /// Executes a command
        /// </summary>
        /// <param name="command">The command to execute</param>
        /// <returns>Result bundle of command</returns>
        [OperationContract]
        Response ExecuteCommand(Dorsavia.Commands.Command command);
    }
}
