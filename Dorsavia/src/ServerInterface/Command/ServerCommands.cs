using System.ServiceModel;

using Dorsavia.Patterns;

namespace Dorsavia.ServerInterface.Command
{
	/// <summary>
	/// Client side proxy for the commands WCF service.
	/// </summary>
	public class ServerCommands : ClientBase<ICommands>, ICommands
	{

		// *********************************************************************
		// *
		// * ICommands Members
		// *
		// *********************************************************************

		#region ICommands

		/// <summary>
		/// Executes a command.
		/// </summary>
		/// <param name="command">The command to execute.</param>
		/// <returns>Command response.</returns>
		public Response ExecuteCommand(Dorsavia.Commands.Command command)
		{
			return Channel.ExecuteCommand(command);
		}

		#endregion
	}
}
