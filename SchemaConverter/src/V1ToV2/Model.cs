/*
 * Reads a model description file (XML) to get an identifier and a location, and turns a relative
 * location into a path under the project folder. It also implements IReferenceFileInfo so that
 * loading callbacks can record the latest status text, progress and resulting ReferenceFile. The
 * constructor does all file reading up front. After that, only the interface callbacks change
 * state, through private setters.
 */
using System;
using System.IO;
using System.Threading;
using System.Xml;
using System.Xml.XPath;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.Reviewer.SchemaConverter.V1ToV2
{
    public sealed class Model : IReferenceFileInfo
    {
        public Model(string projectPath, string modelFilePath)
        {
            // Only modelFilePath is checked, and an empty string also throws
            // ArgumentNullException.
            if (string.IsNullOrEmpty(modelFilePath))
            {
                throw new ArgumentNullException("modelFilePath");
            }

            ModelFilePath = modelFilePath;

            string identifier;
            string location;
            LoadModelFileValues(modelFilePath, out identifier, out location);
            Identifier = identifier;

            // Empty or rooted locations are kept as read. Otherwise forward slashes become
            // backslashes, leading backslashes are trimmed, and the result is joined under
            // projectPath. For example, "models/a.ifc" with project "C:\p" gives
            // "C:\p\models\a.ifc".
            if (!string.IsNullOrEmpty(location) && !Path.IsPathRooted(location))
            {
                Location = Path.Combine(projectPath, location.Replace('/', '\\').TrimStart('\\'));
            }
            else
            {
                Location = location;
            }
        }

        private static void LoadModelFileValues(string modelFilePath, out string identifier, out string location)
        {
            XmlReaderSettings settings = new XmlReaderSettings();
            // DTDs are ignored and no resolver is set, so no DTD or external entity is fetched
            // while parsing.
            settings.DtdProcessing = DtdProcessing.Ignore;
            settings.XmlResolver = null;

            XPathDocument xmlDocument;
            // XPathDocument loads the whole content into memory, so the reader can be disposed
            // before the navigator is used.
            using (XmlReader reader = XmlReader.Create(modelFilePath, settings))
            {
                xmlDocument = new XPathDocument(reader);
            }

            XPathNavigator navigator = xmlDocument.CreateNavigator();

            // Both elements must exist at these exact paths. SelectSingleNode returns null for a
            // missing one, and reading Value then throws.
            XPathNavigator identifierNode = navigator.SelectSingleNode("/ModelFile/Identifier");
            identifier = identifierNode.Value;

            XPathNavigator locationNode = navigator.SelectSingleNode("/ModelFile/Location");
            location = locationNode.Value;
        }

        #region IReferenceFileInfo member implementation

        void IReferenceFileInfo.Added()
        {
        }

        void IReferenceFileInfo.Waiting()
        {
        }

        /// <summary>
        /// Each call overwrites the previous status and progress, so only the latest report is
        /// kept.
        /// </summary>
        void IReferenceFileInfo.Loading(string statusText, double progressPercentage)
        {
            Status = statusText;
            ProgressPercentage = progressPercentage;
        }

        /// <summary>
        /// Only the reference file is stored from this callback.
        /// </summary>
        void IReferenceFileInfo.Loaded(
            ReferenceFile referenceFile,
            CancellationToken cancellationToken)
        {
            ReferenceFile = referenceFile;
        }

        /// <summary>
        /// Status holds error text here as well as progress text, and any earlier reference file is
        /// dropped.
        /// </summary>
        void IReferenceFileInfo.Failed(string errorText)
        {
            Status = errorText;
            ReferenceFile = null;
        }

        void IReferenceFileInfo.Removed()
        {
            ReferenceFile = null;
        }

        #endregion

        /// <summary>
        /// Null until Loaded is called, and reset to null by Failed and Removed.
        /// </summary>
        public ReferenceFile ReferenceFile
        {
            get;
            private set;
        }

        public string ModelFilePath
        {
            get;
            private set;
        }

        public string Identifier
        {
            get;
            private set;
        }

        public string Status
        {
            get;
            private set;
        }

        public double ProgressPercentage
        {
            get;
            private set;
        }

        public string Location
        {
            get;
            private set;
        }
    }
}
