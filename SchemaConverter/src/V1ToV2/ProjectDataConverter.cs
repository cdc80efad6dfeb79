using System;
using System.IO;
using System.Linq;
using System.Xml.Linq;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.SchemaConverter.V1ToV2
{
    /// <summary>
    /// Rewrites the stored project data from version 1 part identifiers to version 2: the part masks
    /// of snapshots and views, and the targets of "parts" links. Files are edited in place as XML.
    /// </summary>
    public static class ProjectDataConverter
    {
        private static readonly string[] MaskNames = { "VisibleParts", "SelectedParts", "HighlightedParts" };

        public static void Convert(string projectPath, IdentifierConverter identifierConverter, Action<ConversionProgressEventArgs> onProgressChanged)
        {
            foreach (string file in GetFiles(projectPath, Snapshot.LibraryName).Concat(GetFiles(projectPath, View.LibraryName)))
            {
                var document = XDocument.Load(file);
                // The mask arrays run parallel to PartModels, one mask per model identifier.
                string[] partModels = document.Root.Elements("PartModels").Elements().Select(e => e.Value).ToArray();
                foreach (XElement[] masks in MaskNames.Select(name => document.Root.Elements(name).Elements().ToArray()))
                {
                    for (int i = 0; i < masks.Length && i < partModels.Length; i++)
                    {
                        var mask = System.Convert.FromBase64String(masks[i].Value).ToBitArray();
                        masks[i].Value = System.Convert.ToBase64String(identifierConverter.ToV2Bitmask(partModels[i], mask).ToByteArray());
                    }
                }

                Save(document, file, onProgressChanged);
            }

            foreach (string file in GetFiles(projectPath, Link.LibraryName))
            {
                var document = XDocument.Load(file);
                if ((string)document.Root.Element("TypeName") == LinkTypeNames.Parts)
                {
                    // Targets of models that were not loaded have no mapping and keep their old identifier.
                    foreach (XElement target in document.Root.Elements("To").Elements())
                    {
                        target.Value = identifierConverter.ToV2Identifier(target.Value) ?? target.Value;
                    }

                    Save(document, file, onProgressChanged);
                }
            }
        }

        private static string[] GetFiles(string projectPath, string libraryName)
        {
            string directory = Path.Combine(projectPath, libraryName);
            return Directory.Exists(directory) ? Directory.GetFiles(directory) : new string[0];
        }

        private static void Save(XDocument document, string file, Action<ConversionProgressEventArgs> onProgressChanged)
        {
            document.Save(file);
            if (onProgressChanged != null)
            {
                onProgressChanged(new ConversionProgressEventArgs(100));
            }
        }
    }
}
