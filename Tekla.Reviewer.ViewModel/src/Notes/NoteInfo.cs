/*
 * Specializes MarkupInfo for notes; the constructor passes the Note sequence to the base as its
 * primitives.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;

namespace Tekla.Reviewer.ViewModel.Notes {
    internal sealed class NoteInfo : MarkupInfo, INoteInfo {
        internal NoteInfo( ISelectableEntity primaryLinkedEntity, Vector3 position, IEnumerable<global::Tekla.Reviewer.Primitives.Note> notes, IEnumerable entities ) :
            base( primaryLinkedEntity, position, notes, entities ) {
        }

        /// <summary>
        /// Because this uses new rather than override, code holding a MarkupInfo reference still
        /// sees the untyped base property. The Cast runs lazily on each enumeration.
        /// </summary>
        public new IEnumerable<Primitives.Note> Primitives {
            get { return base.Primitives.Cast<Primitives.Note>(); }
        }
    }
}
