/*
 * Supplies document markups to the base PrimitiveMarkups logic. It lists every document file from
 * the imported IDocumentFiles and writes each entity's count into its DocumentCounter. It also
 * builds a DocumentInfo placed at the primary entity's bounding-box center shifted by
 * PositionOffset. Both imports are filled by MEF composition and must be set before the base class
 * calls these overrides.
 */
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Entities;

namespace Tekla.Reviewer.ViewModel.Documents
{
    [Export(typeof(IMarkupsSource))]
    [Export(typeof(IDocumentMarkups))]
    public class DocumentMarkups : PrimitiveMarkups<DocumentFile>, IDocumentMarkups
    {
        /// <summary>
        /// The base constructor and CreateMarkupInfo both use this offset, so the shift is the same
        /// everywhere; a box centered at (10, 20, 30) gets its marker at (10, 20, -70).
        /// </summary>
        public static readonly Vector3 PositionOffset = new Vector3(0, 0, -100);

        public DocumentMarkups()
            : base(MarkupEntityType.Document, PositionOffset)
        {}

        [Import(typeof(IDocumentFiles))]
        public IDocumentFiles Documents { private get; set; }

        [Import(typeof(DocumentList))]
        public DocumentList DocumentList { private get; set; }

        protected override IEnumerable<DocumentFile> GetAllPrimitives()
        {
            return Documents;
        }

        protected override void SetSelectableEntityCounter(ISelectableEntity entity, int counter)
        {
            entity.DocumentCounter = counter;
        }

        protected override IMarkupInfo CreateMarkupInfo(ISelectableEntity primary,
                                                        IEnumerable<DocumentFile> primitives,
                                                        IEnumerable<ISelectableEntity> entities)
        {
            return new DocumentInfo(primary,
                                    primary.BoundingBox.Center + PositionOffset,
                                    primitives.Select(DocumentList.TryGetDocument),
                                    entities);
        }
    }
}
