namespace Tekla.ModelSharingFoundation.Data
{
	/// <summary>
	/// Organization record of an owner history.
	/// </summary>
	public class Ifc2X3Organization
	{
		public Ifc2X3Organization(string id, string name, string description)
		{
			Id = id;
			Name = name;
			Description = description;
		}

		public string Id { get; private set; }
		public string Name { get; private set; }
		public string Description { get; private set; }
	}
}
