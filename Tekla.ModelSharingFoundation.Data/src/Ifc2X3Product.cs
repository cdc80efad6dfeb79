/*
 * Carries the common descriptive data of a product: its owner history, name, description and
 * object type, all stored as passed and read-only afterwards.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class Ifc2X3Product
	{
		public Ifc2X3Product(Ifc2X3OwnerHistory ownerHistory, string name, string description, string objectType)
		{
			OwnerHistory = ownerHistory;
			Name = name;
			Description = description;
			ObjectType = objectType;
		}

		public Ifc2X3OwnerHistory OwnerHistory { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
		public string ObjectType { get; private set; }
	}
}
