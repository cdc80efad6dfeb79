/*
 * Records one import log message: the referenced object, its native identifier, a level, an entry
 * type and free-text detail, all fixed at construction and read-only afterwards.
 */
namespace Tekla.ModelSharingFoundation.Data
{
	public class ImportLogEntry
	{
		public ImportLogEntry(ReferenceObject referenceObject, string nativeId, ImportLogEntryLevel level, ImportLogEntryType type, string detailedInformation)
		{
			this.ReferenceObject = referenceObject;
			this.NativeId = nativeId;
			this.Level = level;
			this.Type = type;
			this.DetailedInformation = detailedInformation;
		}

		public ReferenceObject ReferenceObject { get; private set; }
		public string NativeId { get; private set; }
		public ImportLogEntryLevel Level { get; private set; }
		public ImportLogEntryType Type { get; private set; }
		public string DetailedInformation { get; private set; }
	}
}
