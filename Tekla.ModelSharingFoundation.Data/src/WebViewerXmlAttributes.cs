/*
 * Holds eight text attributes of one WebViewerXML object, from profile and material through the
 * part number pieces to the tooltip. They are read-only strings set once in the constructor.
 */
namespace Tekla.ModelSharingFoundation.Data
{
    /// <summary>
    /// Contains attributes related to an object in the WebViewerXML file format.
    /// </summary>
    public class WebViewerXmlAttributes
    {
        /// <summary>
        /// Each argument is stored unchanged with no checks, so any of them may be null or empty.
        /// All eight parameters are strings, so arguments passed in the wrong order still compile.
        /// </summary>
        public WebViewerXmlAttributes(string profile, string name, string material, string classId, string partNumber, string partNumberPrefix, string partNumberSerie,
                                      string toolTip)
        {
            Profile = profile;
            Name = name;
            Material = material;
            ClassId = classId;
            PartNumber = partNumber;
            PartNumberPrefix = partNumberPrefix;
            PartNumberSerie = partNumberSerie;
            ToolTip = toolTip;
        }

        public string Profile { get; private set; }

        public string Name { get; private set; }

        public string Material { get; private set; }

        public string ClassId { get; private set; }

        public string PartNumber { get; private set; }

        public string PartNumberPrefix { get; private set; }

        public string PartNumberSerie { get; private set; }

        public string ToolTip { get; private set; }
    }
}
