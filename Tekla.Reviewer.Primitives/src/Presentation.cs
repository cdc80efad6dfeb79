namespace Tekla.Reviewer.Primitives
{
	/// <summary>
	/// Describes basic information about a presentation.
	/// </summary>
	public sealed class Presentation : NamedPrimitive
	{
		/// <summary>
		/// Library name of this primitive.
		/// </summary>
		public static readonly string LibraryName = "presentations";

		Snapshot[] snapshots = new Snapshot[0];


		public Presentation() : base(Primitive.CreateIdentifier(LibraryName))
		{
		}


		public Snapshot[] Snapshots
		{
			get { return snapshots; }
			set
			{
				snapshots = value; 

				RaisePropertyChanged("Snapshots");
			}
		}

		/// <summary>
		/// Stamps UTC time after an edit, as Constraint.Modified does.
		/// </summary>
		public void Modified()
		{
			Timestamp = System.DateTime.UtcNow;
		}
	}
}
