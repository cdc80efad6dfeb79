/*
 * Supplies the note-specific parts of the shared PrimitiveIndicators logic. These are which notes
 * exist, how notes and reference objects link to each other, the annotation markup style, and an
 * offset of 100 along Z only for the indicator position.
 */
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Principal;
using Tekla.Reviewer.Primitives;
using Tekla.WPF.Composition;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;

namespace Tekla.Reviewer.ViewModel.Notes
{
    [Export(typeof(INoteIndicators))]
    [SystemComponent]
    sealed class NoteIndicators : PrimitiveIndicators<Note>, INoteIndicators
    {
        [Import(typeof(ITeklaPrincipal))]
        public ITeklaPrincipal Principal { get; private set; }

        /// <summary>
        /// Unlike GetAssociatedPrimitives, this returns every note, private ones included.
        /// </summary>
        protected override IEnumerable<Note> GetAllPrimitives() => ProjectData.Notes;

        /// <summary>
        /// Linked public notes are always returned. A private note is returned only when its Owner
        /// equals the current principal's identity identifier.
        /// </summary>
        protected override IEnumerable<Note> GetAssociatedPrimitives(ReferenceObject referenceObject) =>
            ProjectData.GetLinkedNotes(referenceObject)
                       .Where(n => !n.IsPrivate || Principal.Identity.Identifier == n.Owner);

        protected override IEnumerable<ReferenceObject> GetAssociatedReferenceObjects(Note primitive) => ProjectData.GetLinkedReferenceObjects(primitive);
        protected override MarkupEntityType GetMarkupEntityType() => PresentationStyles.Annotation;
        protected override Vector3 GetPositionOffset() => new Vector3(0.0, 0.0, 100.0);
    }
}
