/*
 * Pairs an Ifc2X3Person with an Ifc2X3Organization; Ifc2X3OwnerHistory uses the pair as its owning
 * user.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3PersonAndOrganization
	{
		public Ifc2X3PersonAndOrganization(Ifc2X3Person person, Ifc2X3Organization organization)
		{
			ThePerson = person;
			TheOrganization = organization;
		}

		public Ifc2X3Person ThePerson { get; private set; }
		public Ifc2X3Organization TheOrganization { get; private set; }
	}
}
