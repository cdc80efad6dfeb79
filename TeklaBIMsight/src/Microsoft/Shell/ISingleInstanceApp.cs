/*
 * Declares one method that passes a list of command-line argument strings to the implementer.
 */
namespace Microsoft.Shell
{
	using System.Collections.Generic;


	public interface ISingleInstanceApp
	{
		void SignalExternalCommandLineArgs(IList<string> args);
	}
}
