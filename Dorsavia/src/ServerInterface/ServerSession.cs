/*
 * Client proxy for the session service: Login and Logout pass their arguments over the WCF channel
 * that ClientBase opens, and return the service's Response unchanged.
 */
using System.ServiceModel;

namespace Dorsavia.ServerInterface
{
	/// <summary>
	/// Client side proxy for the session WCF service.
	/// </summary>
	public class ServerSession : ClientBase<ISession>, ISession
	{

		// *********************************************************************
		// *
		// * ISession Members
		// *
		// *********************************************************************

		#region ISession

		[OperationContract]
		public Dorsavia.Patterns.Response Login(string userName, string password, string clientIdentifier, string clientSessionId)
		{
			return Channel.Login(userName, password, clientIdentifier, clientSessionId);
		}

		[OperationContract]
		public Dorsavia.Patterns.Response Logout()
		{
			return Channel.Logout();
		}

		[OperationContract]
		public Dorsavia.Patterns.Response HasSession()
		{
			// No call goes to the channel here, so callers get null.
			return null;
		}

		[OperationContract]
		public Dorsavia.Patterns.Response QuerySessionProfile()
		{
			return null;
		}

		#endregion

	}
}
