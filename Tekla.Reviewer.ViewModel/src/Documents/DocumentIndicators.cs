/*
 * Supplies document files to the shared PrimitiveIndicators base so they get indicators in the 3D
 * workspace. The overrides give the base class the full list of document files, the links between
 * documents and reference objects in both directions, the Document presentation style, and a fixed
 * position offset. The class is exported through MEF as IDocumentIndicators.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Resources;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Documents
{
    [SystemComponent]
    [Export(typeof(IDocumentIndicators))]
    internal sealed class DocumentIndicators : PrimitiveIndicators<DocumentFile>, IDocumentIndicators
    {
        protected override IEnumerable<DocumentFile> GetAllPrimitives()
        {
            return ProjectData.DocumentFiles;
        }

        protected override IEnumerable<DocumentFile> GetAssociatedPrimitives(ReferenceObject referenceObject)
        {
            return ProjectData.GetLinkedDocumentFiles(referenceObject);
        }

        /// <summary>
        /// This is the reverse of GetAssociatedPrimitives: it goes from a document to the reference
        /// objects linked to it.
        /// </summary>
        protected override IEnumerable<ReferenceObject> GetAssociatedReferenceObjects(DocumentFile primitive)
        {
            return ProjectData.GetLinkedReferenceObjects(primitive);
        }

        protected override MarkupEntityType GetMarkupEntityType()
        {
            return PresentationStyles.Document;
        }

        /// <summary>
        /// A new vector of 100 units along negative z is returned on each call.
        /// </summary>
        protected override Vector3 GetPositionOffset()
        {
            return new Vector3(0, 0, -100);
        }
    }
}
