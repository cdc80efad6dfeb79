using Dorsavia.Types;

namespace Dorsavia.ServerInterface.Command
{
	// *************************************************************************
	// *
	// * Local duke command classes
	// *
	// *************************************************************************
	#region Command classes

	/// <summary>
	/// Command for creating or updating an entitlement manager entry.
	/// </summary>
	[SerializableClass]
	public class CreateOrUpdateEntry
	{
	}

	#endregion
}
