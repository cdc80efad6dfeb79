/*
 * Holds the data of one markup: a primary selectable entity, a position, and untyped sequences of
 * primitives and entities. The constructor throws ArgumentNullException for each null reference
 * argument and wraps the Vector3 in a PositionVector. Setters are private, so the values stay
 * fixed after construction.
 */
using System;
using System.Collections;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.Services;

namespace Tekla.Reviewer.ViewModel {
    public class MarkupInfo : IMarkupInfo {
        public MarkupInfo( ISelectableEntity primaryLinkedEntity, Vector3 position, IEnumerable primitives,
                           IEnumerable entities ) {
            if( primaryLinkedEntity == null ) {
                throw new ArgumentNullException( "primaryLinkedEntity" );
            }
            if( primitives == null ) {
                throw new ArgumentNullException( "primitives" );
            }
            if( entities == null ) {
                throw new ArgumentNullException( "entities" );
            }
            PrimaryEntity = primaryLinkedEntity;
            Position = new PositionVector( position );
            Primitives = primitives;
            Entities = entities;
        }
        
        public ISelectableEntity PrimaryEntity { get; private set; }
        
        public PositionVector Position { get; private set; }
        
        /// <summary>
        /// The sequence reference is stored as passed in. NoteInfo hides this property with a typed
        /// version.
        /// </summary>
        public IEnumerable Primitives { get; private set; }
        
        public IEnumerable Entities { get; private set; }
    }
}
