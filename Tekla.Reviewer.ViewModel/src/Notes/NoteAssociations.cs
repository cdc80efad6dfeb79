/*
 * Gives the note view model a way to look up notes, comments and linked reference objects through
 * the IProjectData supplied at construction, which must not be null. Notes go in and out either as
 * NoteItem and CommentItem wrappers or as raw Note and Comment values.
 */
using System;
using System.Collections.Generic;

using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel.Notes
{
    internal sealed class NoteAssociations
    {
        private readonly IProjectData projectData;

        public NoteAssociations(IProjectData projectData)
        {
            if (projectData == null)
            {
                throw new ArgumentNullException("projectData");
            }

            this.projectData = projectData;
        }

        /// <summary>
        /// As an iterator, this does not query the project data until enumeration starts, and each
        /// new enumeration queries it again.
        /// </summary>
        public IEnumerable<Comment> GetComments(NoteItem note)
        {
            foreach (var comment in projectData.GetChildComments(note.Note))
            {
                yield return comment;
            }
        }

        public Note GetNote(Comment comment)
        {
            return projectData.GetParentNote(comment);
        }

        public IEnumerable<ReferenceObject> GetModelObjects(NoteItem note)
        {
            foreach (var linkedReference in projectData.GetLinkedReferenceObjects(note.Note))
            {
                    yield return linkedReference;
            }
        }

        public IEnumerable<ReferenceObject> GetModelObjects(CommentItem comment)
        {
            foreach (var linkedReference in projectData.GetLinkedReferenceObjects(comment.Comment))
            {
					yield return linkedReference;
		    }
        }
    }
}
