/*
 * Keeps the markup entities of a view grouped by their MarkupEntityType, with one
 * MarkupEntityCollection per type plus a reverse map from each entity to its type. A type's
 * collection is created on first need by AllocateMarkupEntityType, which also copies the type's
 * normal, highlighted and selected presentations into the collection's default appearances.
 * Attaching updates the reverse map at once and writes a record to the transaction log, while
 * detaching and state changes only write records; map entries for detached entities are removed
 * through CleanupAfterTransactionDetach. Bounding box, hit tests and picks run over every
 * collection and merge the results, and Dispose disposes each collection.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    internal class ViewMarkupCollection : IDisposable
    {
        /// <summary>
        /// One collection per type; entries are added only by AllocateMarkupEntityType and removed
        /// only by DeallocateMarkupEntityType once the collection holds no entities.
        /// </summary>
        private readonly Dictionary<MarkupEntityType, MarkupEntityCollection> markupEntityCollectionsByType;
        /// <summary>
        /// Reverse map whose keys are the set of attached entities; Contains, MarkupEntities,
        /// GetMarkupEntityType and the duplicate check in AttachMarkupEntities all read it, and
        /// being dictionary keys an entity can map to only one type.
        /// </summary>
        private readonly Dictionary<MarkupEntity, MarkupEntityType> markupEntityTypesByMarkup;

        /// <summary>
        /// Receives the attach, detach and state-change records this class creates instead of
        /// applying those changes to the collections directly.
        /// </summary>
        private readonly IWriteableTransactionLog transactionLog;
        /// <summary>
        /// Handed to every MarkupEntityCollection created in AllocateMarkupEntityType.
        /// </summary>
        private readonly Data.Interop.GeometricModel geometricModel;

        internal ViewMarkupCollection(IWriteableTransactionLog transactionLog, Data.Interop.GeometricModel geometricModel)
        {
            this.transactionLog = transactionLog;
            this.geometricModel = geometricModel;
            markupEntityCollectionsByType = new Dictionary<MarkupEntityType, MarkupEntityCollection>();
            markupEntityTypesByMarkup = new Dictionary<MarkupEntity, MarkupEntityType>();
        }

        /// <summary>
        /// Query all markup entitys.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntities
        {
            // Returns the live key view, so a caller enumerating it sees later attaches and
            // cleanups, and changing the map while enumerating it throws.
            get { return markupEntityTypesByMarkup.Keys; }
        }

        /// <summary>
        /// Query all markup entities in highlighted or selected state.
        /// </summary>
        public IEnumerable<MarkupEntity> NotNormalStateMarkupEntities
        {
            get
            {
                // A new list is built on each call, so the result is a snapshot; per collection
                // the highlighted entities come before the selected ones, and entities in the
                // normal state are left out.
                List<MarkupEntity> markups = new List<MarkupEntity>();

                foreach (var markupCollection in MarkupEntityCollections)
                {
                    markups.AddRange(markupCollection.MarkupEntitysHighlighted);
                    markups.AddRange(markupCollection.MarkupEntitysSelected);
                }

                return markups;
            }
        }

        /// <summary>
        /// Query all the markup entity types.
        /// </summary>
        public IEnumerable<MarkupEntityType> MarkupEntityTypes
        {
            // Only types that have been allocated appear, including types allocated by a query in
            // GetMarkupEntities that never had an entity attached.
            get { return markupEntityCollectionsByType.Keys; }
        }

        /// <summary>
        /// Query all the markup entity collections.
        /// </summary>
        public IEnumerable<MarkupEntityCollection> MarkupEntityCollections
        {
            // Same order as MarkupEntityTypes, since both views come from the same dictionary.
            get { return markupEntityCollectionsByType.Values; }
        }

        /// <summary>
        /// Determines if a markup entity is contained or not.
        /// </summary>
        /// <param name="markupEntity">markup entity in question</param>
        /// <returns>true if it is contained</returns>
        public bool Contains(MarkupEntity markupEntity)
        {
            // A detached entity still counts as contained until CleanupAfterTransactionDetach
            // removes it from the map.
            return markupEntityTypesByMarkup.ContainsKey(markupEntity);
        }

        /// <summary>
        /// Query the markup entities with a specific type.
        /// </summary>
        /// <param name="markupEntityType">markup entity type in question</param>
        /// <returns>all the markup entities with the given type</returns>
        public IEnumerable<MarkupEntity> GetMarkupEntities(MarkupEntityType markupEntityType)
        {
            // Allocating first means asking for an unknown type creates an empty collection with
            // its default appearances instead of throwing, unlike GetMarkupEntityCollection.
            AllocateMarkupEntityType(markupEntityType);
            return markupEntityCollectionsByType[markupEntityType].MarkupEntities;
        }

        /// <summary>
        /// Query the type of a markup entity.
        /// </summary>
        /// <param name="markupEntity">markup entity in question</param>
        /// <returns>type of the markup entity</returns>
        public MarkupEntityType GetMarkupEntityType(MarkupEntity markupEntity)
        {
            // An unattached entity gets an ArgumentException naming the parameter rather than the
            // KeyNotFoundException the indexer below would throw.
            if (!markupEntityTypesByMarkup.ContainsKey(markupEntity))
            {
                throw new ArgumentException("MarkupEntity not attached.", "markupEntity");
            }
            return markupEntityTypesByMarkup[markupEntity];
        }

        /// <summary>
        /// Query the markup entity collection for a specific type.
        /// </summary>
        /// <param name="markupEntityType">markup entity type in question</param>
        /// <returns>the markup entity collection of the given type</returns>
        public MarkupEntityCollection GetMarkupEntityCollection(MarkupEntityType markupEntityType)
        {
            // Does not allocate, so a type never passed to GetMarkupEntities or
            // AttachMarkupEntities makes this throw.
            if (!markupEntityCollectionsByType.ContainsKey(markupEntityType))
            {
                throw new ArgumentException("MarkupEntityType not attached.", "markupEntityType");
            }
            return markupEntityCollectionsByType[markupEntityType];
        }

        /// <summary>
        /// Set the state of a markup entities.
        /// </summary>
        /// <param name="markupEntities">markup entities in question</param>
        /// <param name="state">given state</param>
        public void SetMarkupStates(IEnumerable<MarkupEntity> markupEntities, MarkupEntityState state)
        {
            // No collection is touched here; the request is only written to the log, so
            // GetMarkupState keeps returning what the type's collection holds.
            MarkupEntityStateChange stateChange = new MarkupEntityStateChange(markupEntities, state);
            transactionLog.AddRecord(stateChange);
        }

        /// <summary>
        /// Query the state of a markup entity.
        /// </summary>
        /// <param name="markupEntity">markup entity in question</param>
        /// <returns>the state</returns>
        public MarkupEntityState GetMarkupState(MarkupEntity markupEntity)
        {
            // Two lookups: entity to type, then type to collection; an unattached entity throws in
            // GetMarkupEntityType before any collection is asked.
            MarkupEntityType markupEntityType = GetMarkupEntityType(markupEntity);

            return GetMarkupEntityCollection(markupEntityType).GetMarkupEntityState(markupEntity);
        }

        /// <summary>
        /// Attach markup entities.
        /// </summary>
        /// <param name="markupEntityType">type of the markup entities to attach</param>
        public void AttachMarkupEntities(MarkupEntityType markupEntityType, IEnumerable<MarkupEntity> markupEntities)
        {
            // Allocation comes before the duplicate check, so an attach that throws still leaves
            // the type's collection allocated.
            AllocateMarkupEntityType(markupEntityType);

            // Remembers which entities this call has mapped so a duplicate can undo exactly those
            // and no earlier attachments.
            List<MarkupEntity> mappedMarkupEntities = new List<MarkupEntity>();
            foreach (var markupEntity in markupEntities)
            {
                // This also catches an entity repeated in the same input: for [a, b, a], a and b
                // are mapped, the third item finds a already mapped, both a and b are unmapped and
                // the call throws.
                if (markupEntityTypesByMarkup.ContainsKey(markupEntity))
                {
                    // A duplicate throws after the markups mapped before it are unmapped again, and
                    // no record is written for any of them.
                    foreach (var mappedMarkupEntity in mappedMarkupEntities)
                    {
                        markupEntityTypesByMarkup.Remove(mappedMarkupEntity);
                    }
                    throw new ArgumentException("MarkupEntity already attached.");
                }
                markupEntityTypesByMarkup[markupEntity] = markupEntityType;
                mappedMarkupEntities.Add(markupEntity);
            }

            // Logged only after every entity passed the check, so the record never names an entity
            // that was rejected; the record gets the caller's enumerable as passed in.
            MarkupEntityChange change = new MarkupEntityChange(markupEntityType, markupEntities, MarkupEntityModifier.Attach);

            transactionLog.AddRecord(change);
        }

        /// <summary>
        /// Detach markup entities.
        /// </summary>
        /// <param name="markupEntities">markup entities to detach</param>
        public void DetachMarkupEntities(IEnumerable<MarkupEntity> markupEntities)
        {
            // The record carries no type, and the reverse map is left unchanged here, so these
            // entities stay in the map until CleanupAfterTransactionDetach runs for them.
            MarkupEntityChange change = new MarkupEntityChange(null, markupEntities, MarkupEntityModifier.Detach);

            transactionLog.AddRecord(change);
        }

        /// <summary>
        /// Cleanup
        /// </summary>
        public void CleanupAfterTransactionDetach(IEnumerable<MarkupEntity> markupEntities)
        {
            // Each entity must still be in the map; there is no rollback, so entities removed
            // before a missing one stay removed when the exception is thrown.
            foreach (var markupEntity in markupEntities)
            {
                if (!markupEntityTypesByMarkup.ContainsKey(markupEntity))
                {
                    throw new ArgumentException("Detaching MarkupEntity that was not attached.");
                }
                markupEntityTypesByMarkup.Remove(markupEntity);
            }
        }

        /// <summary>
        /// Determine a tight fitting axis aligned bounding box for all markup entity collections.
        /// </summary>
        /// <returns>bounding box or null if no markup</returns>
        public AxisAlignedBox3? CalculateMarkupWorldBoundingBox()
        {
            // Starts as null and folds in each collection's box with MergeWith; with no allocated
            // collections the loop never runs and null is returned.
            AxisAlignedBox3? markupBoundingBox = null;

            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                AxisAlignedBox3? boundingBox = markupEntityCollection.GetBoundingBox();
                markupBoundingBox = markupBoundingBox.MergeWith(boundingBox);
            }

            return markupBoundingBox;
        }

        /// <summary>
        /// Asks each collection for its nearest hit and keeps the one with the smallest distance,
        /// starting from the 1e+100 sentinel; when no collection reports a smaller distance the
        /// result is null and distanceToHit stays 1e+100.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Orthogonal(
            ViewProjection viewProjection,
            Vector2 viewPosition,
            IEnumerable<DynamicClippingPlane> clippingPlanes,
            out double distanceToHit)
        {
            MarkupEntityHitTestContext bestHit = null;
            distanceToHit = 1e+100;

            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                double currentDistanceToHit;
                MarkupEntityHitTestContext currentHit =
                  markupEntityCollection.HitTestMarkupEntitySegment3Orthogonal(viewProjection, viewPosition, clippingPlanes,
                                                                     out currentDistanceToHit);
                // Strict less-than means that on equal distances the collection enumerated first
                // keeps the hit.
                if (currentDistanceToHit < distanceToHit)
                {
                    distanceToHit = currentDistanceToHit;
                    bestHit = currentHit;
                }
            }

            return bestHit;
        }

        /// <summary>
        /// Same nearest-hit selection as the segment variant, forwarding to each collection's
        /// HitTestMarkupEntityOrthogonal.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityOrthogonal(
            ViewProjection viewProjection,
            Vector2 viewPosition,
            IEnumerable<DynamicClippingPlane> clippingPlanes,
            out double distanceToHit)
        {
            MarkupEntityHitTestContext bestHit = null;
            distanceToHit = 1e+100;

            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                double currentDistanceToHit;
                MarkupEntityHitTestContext currentHit =
                  markupEntityCollection.HitTestMarkupEntityOrthogonal(viewProjection, viewPosition, clippingPlanes,
                                                                     out currentDistanceToHit);
                if (currentDistanceToHit < distanceToHit)
                {
                    distanceToHit = currentDistanceToHit;
                    bestHit = currentHit;
                }
            }

            return bestHit;
        }

        /// <summary>
        /// Same nearest-hit selection, forwarding to each collection's
        /// HitTestMarkupEntitySegment3Perspective.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Perspective(
            ViewProjection viewProjection,
            Vector2 viewPosition,
            IEnumerable<DynamicClippingPlane> clippingPlanes,
            out double distanceToHit)
        {
            MarkupEntityHitTestContext bestHit = null;
            distanceToHit = 1e+100;

            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                double currentDistanceToHit;
                MarkupEntityHitTestContext currentHit =
                    markupEntityCollection.HitTestMarkupEntitySegment3Perspective(viewProjection, viewPosition, clippingPlanes,
                                                                       out currentDistanceToHit);
                if (currentDistanceToHit < distanceToHit)
                {
                    distanceToHit = currentDistanceToHit;
                    bestHit = currentHit;
                }
            }

            return bestHit;
        }

        /// <summary>
        /// Same nearest-hit selection, forwarding to each collection's
        /// HitTestMarkupEntityPerspective.
        /// </summary>
        public MarkupEntityHitTestContext HitTestMarkupEntityPerspective(
            ViewProjection viewProjection,
            Vector2 viewPosition,
            IEnumerable<DynamicClippingPlane> clippingPlanes,
            out double distanceToHit)
        {
            MarkupEntityHitTestContext bestHit = null;
            distanceToHit = 1e+100;

            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                double currentDistanceToHit;
                MarkupEntityHitTestContext currentHit =
                    markupEntityCollection.HitTestMarkupEntityPerspective(viewProjection, viewPosition, clippingPlanes,
                                                                       out currentDistanceToHit);
                if (currentDistanceToHit < distanceToHit)
                {
                    distanceToHit = currentDistanceToHit;
                    bestHit = currentHit;
                }
            }

            return bestHit;
        }

        /// <summary>
        /// Concatenates every collection's picks into one new list in collection order; an empty
        /// list is returned when no collection is allocated.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntityPickOrthogonal(ViewProjection viewProjection, bool totallyInside,
                                                      IEnumerable<DynamicClippingPlane> insidePlanes,
                                                      IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            List<MarkupEntity> hits = new List<MarkupEntity>();
            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                hits.AddRange(markupEntityCollection.MarkupEntityPick(viewProjection, totallyInside, insidePlanes, clippingPlanes));
            }

            return hits;
        }

        /// <summary>
        /// Same body as the orthogonal pick: each collection's MarkupEntityPick is called with the
        /// given projection and planes, and the results are concatenated.
        /// </summary>
        public IEnumerable<MarkupEntity> MarkupEntityPickPerspective(ViewProjection viewProjection, bool totallyInside,
                                                      IEnumerable<DynamicClippingPlane> insidePlanes,
                                                      IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            List<MarkupEntity> hits = new List<MarkupEntity>();
            foreach (var markupEntityCollection in MarkupEntityCollections)
            {
                hits.AddRange(markupEntityCollection.MarkupEntityPick(viewProjection, totallyInside, insidePlanes, clippingPlanes));
            }

            return hits;
        }

        #region IDisposable

        public void Dispose()
        {
            Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Only the disposing path does work; the collections are disposed but both dictionaries
        /// keep their entries, so the object should not be used afterwards.
        /// </summary>
        protected virtual void Dispose(bool disposing)
        {
            if (disposing)
            {
                foreach (var markupEntityCollection in MarkupEntityCollections)
                {
                    markupEntityCollection.Dispose();
                }
            }
        }

        #endregion

        /// <summary>
        /// Frees a type's collection only when it holds no entities; the type must already be
        /// allocated, or the indexer throws KeyNotFoundException.
        /// </summary>
        void DeallocateMarkupEntityType(MarkupEntityType markupEntityType)
        {
            if (!markupEntityCollectionsByType[markupEntityType].MarkupEntities.Any())
            {
                markupEntityCollectionsByType[markupEntityType].Dispose();
                markupEntityCollectionsByType.Remove(markupEntityType);
            }
        }

        void AllocateMarkupEntityType(MarkupEntityType markupEntityType)
        {
            // Allocation is idempotent: an existing collection keeps the appearances it was given
            // when it was first created.
            if (markupEntityCollectionsByType.ContainsKey(markupEntityType))
            {
                return;
            }

            MarkupEntityCollection markupEntityCollection = new MarkupEntityCollection(geometricModel);
            // The collection is registered before its appearances are set, so an exception while
            // copying a presentation leaves it registered with only part of its defaults.
            markupEntityCollectionsByType[markupEntityType] = markupEntityCollection;

            #region Setting default appearances for each state

            // Normal

            {
                // The placement bitmap is optional and set only when present, while the segment
                // and text materials below are always set for each state.
                var stateBitmap = markupEntityType.NormalPresentation.LocationBitmap;
                if (stateBitmap != null)
                {
                    markupEntityCollection.SetMarkupEntityStatePlacementBitmap(MarkupEntityState.Normal, stateBitmap);
                }
            }

            {
                MarkupEntityMaterial style = markupEntityType.NormalPresentation.Segment3Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState.Normal,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                MarkupEntityMaterial style = markupEntityType.NormalPresentation.Segment2Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState.Normal,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                var style = markupEntityType.NormalPresentation.TextMaterial;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialText(MarkupEntityState.Normal,
                                                                             style.TextColor, style.BackgroundColor, style.FontPixelSize, style.FontName);
            }

            // Highlighted

            {
                // Highlighted repeats the normal steps using HighlightedPresentation.
                var stateBitmap = markupEntityType.HighlightedPresentation.LocationBitmap;
                if (stateBitmap != null)
                {
                    markupEntityCollection.SetMarkupEntityStatePlacementBitmap(MarkupEntityState.Highlighted, stateBitmap);
                }
            }

            {
                MarkupEntityMaterial style = markupEntityType.HighlightedPresentation.Segment3Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState.Highlighted,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                MarkupEntityMaterial style = markupEntityType.HighlightedPresentation.Segment2Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState.Highlighted,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                var style = markupEntityType.HighlightedPresentation.TextMaterial;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialText(MarkupEntityState.Highlighted,
                                                                             style.TextColor, style.BackgroundColor, style.FontPixelSize, style.FontName);
            }

            // Selected

            {
                // Selected repeats the same steps using SelectedPresentation, completing all three
                // states.
                var stateBitmap = markupEntityType.SelectedPresentation.LocationBitmap;
                if (stateBitmap != null)
                {
                    markupEntityCollection.SetMarkupEntityStatePlacementBitmap(MarkupEntityState.Selected, stateBitmap);
                }
            }

            {
                MarkupEntityMaterial style = markupEntityType.SelectedPresentation.Segment3Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState.Selected,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                MarkupEntityMaterial style = markupEntityType.SelectedPresentation.Segment2Material;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState.Selected,
                                                                                 style.MarkupColor, style.LineWidth);
            }
            {
                var style = markupEntityType.SelectedPresentation.TextMaterial;
                markupEntityCollection.SetMarkupEntityStateDefaultMaterialText(MarkupEntityState.Selected,
                                                                             style.TextColor, style.BackgroundColor, style.FontPixelSize, style.FontName);
            }

            #endregion
        }

    }
}
