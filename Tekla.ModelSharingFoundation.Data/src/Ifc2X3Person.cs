/*
 * Holds a person's identifier, family, given and middle names and roles as plain strings, each
 * stored as given with no parsing or checks.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3Person
	{
		public Ifc2X3Person(string id, string familyName, string givenName, string middleNames, string roles)
		{
			Id = id;
			FamilyName = familyName;
			GivenName = givenName;
			MiddleNames = middleNames;
			Roles = roles;
		}

		public string Id { get; private set; }
		public string FamilyName { get; private set; }
		public string GivenName { get; private set; }
		public string MiddleNames { get; private set; }
		public string Roles { get; private set; }
	}
}
