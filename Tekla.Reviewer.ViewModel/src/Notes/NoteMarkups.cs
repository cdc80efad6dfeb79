/*
 * Presents notes as markups through the PrimitiveMarkups base. The overrides supply the imported
 * notes, write a note count to each entity's NoteCounter, and create NoteInfo markers placed at
 * the primary entity's bounding-box centre, raised by PositionOffset. CommentEventArgs wraps a
 * non-null Comment for comment events.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Notes {

    public sealed class CommentEventArgs : EventArgs {

        public CommentEventArgs(Comment comment) {
            if(comment == null) {
                throw new ArgumentNullException("comment");
            }
            Comment = comment;
        }

        public Comment Comment { get; private set; }

    }
}

namespace Tekla.Reviewer.ViewModel.Notes {

    [Export(typeof(INoteMarkups))]
    [Export(typeof(IMarkupsSource))]
    public sealed class NoteMarkups :
        PrimitiveMarkups<Note>,
        INoteMarkups {

        /// <summary>
        /// Passed to the base constructor and added to the bounding-box centre in CreateMarkupInfo,
        /// lifting each note marker 100 along Z.
        /// </summary>
        public static readonly Vector3 PositionOffset = new Vector3(0.0, 0.0, 100.0);

        [Import(typeof(INotes))]
        public INotes Notes { private get; set; }

        public NoteMarkups() : base(MarkupEntityType.Markup, PositionOffset) { }

        protected override IEnumerable<Note> GetAllPrimitives() {
            return Notes;
        }

        protected override void SetSelectableEntityCounter(ISelectableEntity entity, int counter) {
            entity.NoteCounter = counter;
        }

        protected override IMarkupInfo CreateMarkupInfo(ISelectableEntity primary, IEnumerable<Note> primitives, IEnumerable<ISelectableEntity> entities) {
            return new NoteInfo(primary, primary.BoundingBox.Center + PositionOffset, primitives, entities);
        }

    }
}
