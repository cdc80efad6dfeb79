/*
 * Exposes document command handlers that show or hide a document's markups and link or unlink the
 * entities selected in the viewport to the document's file. Markup visibility is tracked in the
 * shared HiddenPrimitives set of the imported IDocumentMarkups service, keyed by DocumentFile.
 * Associations go through IAssociationManager, and the document's AssociatedEntities view is
 * refreshed only when the manager returns true. The handlers use the imported services without
 * null checks, so composition must have set them before any command runs.
 */
using System;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;
using Tekla.WPF.Composition;

namespace Tekla.Reviewer.ViewModel.Documents {
    /// <summary>
    /// Provides commands for documents.
    /// </summary>
    [Export( typeof( DocumentAssociations ) )]
    public sealed class DocumentAssociations {
        /// <summary>
        /// Gets or sets the association manager.
        /// </summary>
        [Import( typeof( IAssociationManager ) )]
        public IAssociationManager AssociationManager { private get; set; }

        /// <summary>
        /// Gets or sets the view context.
        /// </summary>
        [Import( typeof( IViewportContext ) )]
        public IViewportContext ViewContext { private get; set; }
        
        /// <summary>
        /// Gets or sets the document markups service.
        /// </summary>
        [Import( typeof( IDocumentMarkups ) )]
        public IDocumentMarkups DocumentMarkups { private get; set; }

        /// <summary>
        /// Hides the markups of every file in the group unless all of them are already hidden, in
        /// which case it shows them all. For example, with files A and B and only A hidden, the set
        /// is not a superset, so both become hidden. An empty group is a subset of any set, so the
        /// remove branch runs and nothing changes.
        /// </summary>
        [CommandHandler( "DocumentCommands.ToggleMarkups", typeof( DocumentGroup ) )]
        public void ToggleMarkups( DocumentGroup documentGroup ) {
            if( documentGroup != null ) {
                // The HashSet collapses documents that share the same file into one entry.
                var visibleDocuments = new HashSet<DocumentFile>( documentGroup.Documents.Select( n => n.File ) );
                if( DocumentMarkups.HiddenPrimitives.IsSupersetOf( visibleDocuments ) ) {
                    DocumentMarkups.HiddenPrimitives.ExceptWith( visibleDocuments );
                } else {
                    DocumentMarkups.HiddenPrimitives.UnionWith( visibleDocuments );
                }
            }
        }
        
        /// <summary>
        /// Toggles a single document's file in or out of the hidden set.
        /// </summary>
        [CommandHandler( "DocumentCommands.ToggleMarkups", typeof( Document ) )]
        public void ToggleMarkups( Document document ) {
            if( document != null ) {
                if( DocumentMarkups.HiddenPrimitives.Contains( document.File ) ) {
                    DocumentMarkups.HiddenPrimitives.Remove( document.File );
                } else {
                    DocumentMarkups.HiddenPrimitives.Add( document.File );
                }
            }
        }

        /// <summary>
        /// Only selected items that implement ISelectableEntity are passed on, and OfType silently
        /// drops the rest.
        /// </summary>
        [CommandHandler( "UnlinkSelected", typeof( Document ) )]
        public void UnlinkSelected( Document document ) {
            if( document == null ) {
                return;
            }
            var selectedModelObjs = ViewContext.SelectedItems.OfType<ISelectableEntity>();
            if( AssociationManager.RemoveAssociation( document.File, selectedModelObjs ) ) {
                document.AssociatedEntities.Refresh();
            }
        }

        /// <summary>
        /// Removes every association of the document's file, whatever is currently selected.
        /// </summary>
        [CommandHandler( "UnlinkAll", typeof( Document ) )]
        public void UnlinkAll( Document document ) {
            if( document == null ) {
                return;
            }
            if( AssociationManager.RemoveAllAssociations( document.File ) ) {
                document.AssociatedEntities.Refresh();
            }
        }

        /// <summary>
        /// Calls CreateAssociation, which is a separate manager call from the Associate call used
        /// by AssociateSelected.
        /// </summary>
        [CommandHandler( "LinkSelected", typeof( Document ) )]
        public void LinkSelected( Document document ) {
            if( document == null ) {
                return;
            }
            var selectedModelObjs = ViewContext.SelectedItems.OfType<ISelectableEntity>();
            if( AssociationManager.CreateAssociation( document.File, selectedModelObjs ) ) {
                document.AssociatedEntities.Refresh();
            }
        }

        /// <summary>
        /// Uses the same selection filter and refresh rule as LinkSelected, but calls Associate.
        /// </summary>
        [CommandHandler( "AssociateSelected", typeof( Document ) )]
        public void AssociateSelected( Document document ) {
            if( document == null ) {
                return;
            }
            var selectedModelObjs = ViewContext.SelectedItems.OfType<ISelectableEntity>();
            if( AssociationManager.Associate( document.File, selectedModelObjs ) ) {
                document.AssociatedEntities.Refresh();
            }
        }
        
        /// <summary>
        /// Unlike the command handlers, this throws on null instead of returning, ignores the
        /// manager's result and does not refresh AssociatedEntities.
        /// </summary>
        internal void RemoveAssociations( Document document ) {
            if( document == null ) {
                throw new ArgumentNullException( "document" );
            }
            AssociationManager.RemoveAllAssociations( document.File );
        }

        /// <summary>
        /// Because this is an iterator, the null check and the lookup run only when enumeration
        /// starts, not when the method is called.
        /// </summary>
        internal IEnumerable<ISelectableEntity> GetModelObjects( Document document ) {
            if( document == null ) {
                throw new ArgumentNullException( "document" );
            }
            foreach( var modelObject in AssociationManager.GetAssociations<ISelectableEntity>( document.File ) ) {
                yield return modelObject;
            }
        }
    }
}
