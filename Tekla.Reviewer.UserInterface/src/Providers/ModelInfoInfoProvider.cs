/*
 * Answers name, author, time, location and file-name queries for IModelInfo items by reading their
 * ModelFile. It is exported as both a general and a reference provider. Every getter casts
 * directly, so an item that fails CanProvideInfo throws InvalidCastException.
 */
namespace Tekla.Reviewer.UserInterface.Providers {
	using System;
	using System.ComponentModel.Composition;
	using System.IO;
    using Tekla.Reviewer.Primitives;
    using Tekla.Reviewer.UserInterface.Contracts;

	/// <summary>
	/// Providers common way for showing / getting information about ModelFile
	/// </summary>
    [Export(typeof(IPrimitiveInfoProvider))]
    [Export(typeof(IReferencePrimitiveInfoProvider))]
	internal class ModelInfoInfoProvider : IReferencePrimitiveInfoProvider {
		public Boolean CanProvideInfo(object item) {
			return item is IModelInfo;
		}

		public String GetName(object item) {
			return (((IModelInfo)item).ModelFile).Name;
		}

		public String GetAuthor(object item) {
			return (((IModelInfo)item).ModelFile).UserName;
		}

		/// <summary>
		/// The stored timestamp is converted to local time for display.
		/// </summary>
		public DateTime GetModified(object item) {
			return (((IModelInfo)item).ModelFile).Timestamp.ToLocalTime();
		}

		public String GetLocation(object item) {
			return (((IModelInfo)item).ModelFile).Location;
		}

		public String GetExtension(object item) {
			return (((IModelInfo)item).ModelFile).Extension;
		}

		/// <summary>
		/// Path.GetFileName keeps only the part after the last directory separator; for example, a
		/// location ending in models\a.ifc gives a.ifc.
		/// </summary>
		public String GetFileName(object item) {
			return Path.GetFileName(((IModelInfo)item).ModelFile.Location);
		}
	}
}
