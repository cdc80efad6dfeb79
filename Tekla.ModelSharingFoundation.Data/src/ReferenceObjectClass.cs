/*
 * Classifies a reference object by its source format plus a type enum within that format. The
 * abstract base exposes both values. Each of the four subclasses holds one format-specific enum
 * value, reports a fixed format and returns its enum through TypeInFormat. ToString puts a format
 * tag before the enum value's name, and ReferenceObject uses this text when it prints itself.
 */
using System;

namespace Tekla.ModelSharingFoundation.Data
{
    public abstract class ReferenceObjectClass
    {
        public abstract ReferenceObjectFormat Format { get; }
        /// <summary>
        /// The enum is returned boxed as System.Enum, so each read yields a new object. Compare
        /// with Equals, not by reference, and check the runtime type to learn which format's enum
        /// it holds.
        /// </summary>
        public abstract Enum TypeInFormat { get; }
    }

    public class ReferenceObjectClassIfc : ReferenceObjectClass
    {
        private readonly ReferenceObjectTypeIfc referenceObjectType;

        public ReferenceObjectClassIfc(ReferenceObjectTypeIfc referenceObjectType)
        {
            this.referenceObjectType = referenceObjectType;
        }

        public override ReferenceObjectFormat Format
        {
            get { return ReferenceObjectFormat.Ifc; }
        }

        public override Enum TypeInFormat
        {
            get { return referenceObjectType; }
        }

        public override string ToString()
        {
            // The enum name follows the prefix with no separator.
            return string.Format("Ifc{0}", referenceObjectType);
        }
    }

    public class ReferenceObjectClassDwg : ReferenceObjectClass
    {
        private readonly ReferenceObjectTypeDwg referenceObjectType;

        public ReferenceObjectClassDwg(ReferenceObjectTypeDwg referenceObjectType)
        {
            this.referenceObjectType = referenceObjectType;
        }

        public override ReferenceObjectFormat Format
        {
            get { return ReferenceObjectFormat.Dwg; }
        }

        public override Enum TypeInFormat
        {
            get { return referenceObjectType; }
        }

        public override string ToString()
        {
            // This tag is upper case, unlike the Ifc and Dgn tags.
            return string.Format("DWG{0}", referenceObjectType);
        }
    }

    public class ReferenceObjectClassDgn : ReferenceObjectClass
    {
        private readonly ReferenceObjectTypeDgn referenceObjectType;

        public ReferenceObjectClassDgn(ReferenceObjectTypeDgn referenceObjectType)
        {
            this.referenceObjectType = referenceObjectType;
        }

        public override ReferenceObjectFormat Format
        {
            get { return ReferenceObjectFormat.Dgn; }
        }

        public override Enum TypeInFormat
        {
            get { return referenceObjectType; }
        }

        public override string ToString()
        {
            return string.Format("Dgn{0}", referenceObjectType);
        }
    }

    public class ReferenceObjectClassWebViewerXml : ReferenceObjectClass
    {
        private readonly ReferenceObjectTypeWebViewerXml referenceObjectType;

        public ReferenceObjectClassWebViewerXml(ReferenceObjectTypeWebViewerXml referenceObjectTypeWebViewerXml)
        {
            referenceObjectType = referenceObjectTypeWebViewerXml;
        }

        public override ReferenceObjectFormat Format
        {
            get { return ReferenceObjectFormat.WebViewerXml; }
        }

        public override Enum TypeInFormat
        {
            get { return referenceObjectType; }
        }

        public override string ToString()
        {
            // This class's tag is TS_ with an underscore rather than a format name.
            return string.Format("TS_{0}", referenceObjectType);
        }
    }
}
