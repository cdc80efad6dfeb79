/*
 * A reference primitive filed under the documentreferences library identifier, optionally given a
 * location that the base class parses for name and extension.
 */
using System.IO;

namespace Tekla.Reviewer.Primitives
{
    public sealed class DocumentFile : ReferencePrimitive
    {
        public static readonly string LibraryName = "documentreferences";

        public DocumentFile() : base(Primitive.CreateIdentifier(LibraryName))
        {
        }

        public DocumentFile(string location) : base(Primitive.CreateIdentifier(LibraryName), location)
        {
        }

        public string FileName
        {
            // Reads OriginalLocation, which neither constructor sets, so this stays empty until
            // OriginalLocation is assigned and ignores relative or absolute Location conversions.
            get { return Path.GetFileName(OriginalLocation); }
        }
    }
}
