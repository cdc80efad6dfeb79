namespace Tekla.ArrowheadOnline.Client.Commands
{
	using Dorsavia.ObjectModel;
	using Dorsavia.Patterns;
	using Dorsavia.ServerInterface.Command;
	using Dorsavia.Types;
	using Dorsavia.Utilities;

	/// <summary>
	/// Request password change even if the user does not exist.
	/// </summary>
	///
	[SerializableClass]
	public class RequestPasswordChangeEnsureUserExists : RequestPasswordChange
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		///
		public RequestPasswordChangeEnsureUserExists()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		///
		/// <param name="account">the account to change</param>
		///
		public RequestPasswordChangeEnsureUserExists(Account account)
			: base(account)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		///
		/// <param name="account">the account to change</param>
		/// <param name="responseTypes">flags of types of messages in result (<see cref="RequestPasswordChangeResult.MessageTypes"/>)</param>
		///
		public RequestPasswordChangeEnsureUserExists(Account account, long? responseTypes)
			: base(account, responseTypes)
		{
		}
	}

	/// <summary>
	/// Result for <see cref="RequestPasswordChangeEnsureUserExists"/>.
	/// </summary>
	/// 
	[SerializableClass]
	public class RequestPasswordChangeEnsureUserExistsResult : RequestPasswordChangeResult
	{
		/// <summary>
		/// Constructor.
		/// </summary>
		///
		public RequestPasswordChangeEnsureUserExistsResult()
			: base()
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		///
		/// <param name="account">Account being changed.</param>
		///
		public RequestPasswordChangeEnsureUserExistsResult(Account account)
			: base(account)
		{
		}

		/// <summary>
		/// Constructor.
		/// </summary>
		/// 
		/// <param name="resultCode">command result code</param>
		/// <param name="errorMessage">localized error message</param>
		/// <param name="errorTechnical">technical (not localized, not user friendly) description of the error</param>
		/// 
		public RequestPasswordChangeEnsureUserExistsResult(string resultCode, string errorMessage, string errorTechnical)
			: base(resultCode, errorMessage, errorTechnical)
		{
		}
	}
}
