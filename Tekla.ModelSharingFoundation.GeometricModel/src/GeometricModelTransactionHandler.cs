/*
 * Replays a transaction log against the native geometric model. Process walks the log reader's
 * records in order and picks a handler by each record's runtime type. Each handler turns its
 * record into calls on the interop model or on the view markup collection; reference objects first
 * go through the reference object storage to get their ids. Dynamic clipping planes are the only
 * state this class keeps. An attach record stores the identifier the model hands back, and later
 * state, update and detach records for the same plane need that identifier, so they must come
 * after the attach.
 */
using System;
using System.Collections.Generic;
using System.Diagnostics.CodeAnalysis;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    internal class GeometricModelTransactionHandler
    {
        private readonly Data.Interop.GeometricModel geometricModel;
        /// <summary>
        /// The two clipping plane maps are kept as inverses of each other: attach adds to both and
        /// detach removes from both, so a plane and its model identifier always appear together.
        /// </summary>
        private readonly IDictionary<int, DynamicClippingPlane> indexIdentifierToClippingPlanes = new Dictionary<int, DynamicClippingPlane>();
        private readonly IDictionary<DynamicClippingPlane, int> clippingPlaneToIndexIdentifier = new Dictionary<DynamicClippingPlane, int>();
        private readonly ReferenceObjectStorage referenceObjectStorage;
        private readonly ViewMarkupCollection viewMarkupCollection;
        private readonly ITransactionLogReader transactionLogReader;

        public GeometricModelTransactionHandler(ITransactionLogReader logReader, Data.Interop.GeometricModel geometricModel, ReferenceObjectStorage referenceObjectStorage, ViewMarkupCollection viewMarkupCollection)
        {
            // Arguments are stored without checks, so a null log reader only surfaces as a
            // NullReferenceException once Process runs.
            transactionLogReader = logReader;
            this.geometricModel = geometricModel;
            this.referenceObjectStorage = referenceObjectStorage;
            this.viewMarkupCollection = viewMarkupCollection;
        }

        [SuppressMessage("Microsoft.Design", "CA1062:Validate arguments of public methods", MessageId = "1", Justification = "This method is called internally so we can trust that the transactionLogReader is set.")]
        public void Process()
        {
            // Records are applied one at a time as they are enumerated, with no rollback. An
            // exception from a handler, or an unknown record, leaves earlier records applied and
            // later ones unprocessed.
            foreach (Record record in transactionLogReader.GetRecords())
            {
                // Every branch ends in continue, so each record goes only to the first type check
                // it passes.
                var dynamicStateChange = record as ReferenceObjectDynamicStateChange;
                if (dynamicStateChange != null)
                {
                    ProcessReferenceObjectDynamicStateChange(dynamicStateChange);
                    continue;
                }

                var clippingPlaneChange = record as DynamicClippingPlaneChange;
                if (clippingPlaneChange != null)
                {
                    ProcessDynamicClippingPlaneChange(clippingPlaneChange);
                    continue;
                }

                var clippingPlaneStateChange = record as DynamicClippingPlaneStateChange;
                if (clippingPlaneStateChange != null)
                {
                    ProcessDynamicClippingPlaneStateChange(clippingPlaneStateChange);
                    continue;
                }

                var markupEntityStateChange = record as MarkupEntityStateChange;
                if (markupEntityStateChange != null)
                {
                    ProcessMarkupEntityStateChange(markupEntityStateChange);
                    continue;
                }

                var markupEntityChange = record as MarkupEntityChange;
                if (markupEntityChange != null)
                {
                    ProcessMarkupEntityChange(markupEntityChange);
                    continue;
                }

                var gridPlaneChange = record as GridPlaneChange;
                if (gridPlaneChange != null)
                {
                    ProcessGridPlaneChange(gridPlaneChange);
                    continue;
                }

                var gridPlaneStateChange = record as GridPlaneStateChange;
                if (gridPlaneStateChange != null)
                {
                    ProcessGridPlaneStateChange(gridPlaneStateChange);
                    continue;
                }

                var statePresentationChange = record as StatePresentationChange;
                if (statePresentationChange != null)
                {
                    ProcessStatePresentationChange(statePresentationChange);
                    continue;
                }

                // Reached when the record matches none of the eight types above, including a null
                // record, since the as casts all yield null for it.
                throw new ArgumentException("Invalid record type.");
            }
        }

        private void ProcessGridPlaneStateChange(GridPlaneStateChange gridPlaneStateChange)
        {
            // The grid plane and all of its line states are passed to the model in a single call.
            geometricModel.SetGridLineStates(gridPlaneStateChange.GridPlane, gridPlaneStateChange.GridLinesStates);
        }

        private void ProcessGridPlaneChange(GridPlaneChange gridPlaneChange)
        {
            // Only Attach and Detach are accepted; any other modifier value throws.
            switch (gridPlaneChange.Modifier)
            {
                case GridPlaneModifier.Attach:
                    geometricModel.AttachGridPlane(gridPlaneChange.GridPlane);
                    break;

                case GridPlaneModifier.Detach:
                    geometricModel.DetachGridPlane(gridPlaneChange.GridPlane);
                    break;

                default:
                    throw new ArgumentException("Invalid GridPlaneModifier.Attach:.");
            }
        }

        private void ProcessMarkupEntityChange(MarkupEntityChange markupEntityChange)
        {
            MarkupEntityModifier modifier = markupEntityChange.Modifier;
            switch (modifier)
            {
                case MarkupEntityModifier.Attach:
                    // For attach, the collection is chosen once from the record's
                    // MarkupEntityType, so every entity in the record goes into that same
                    // collection.
                    var mec = viewMarkupCollection.GetMarkupEntityCollection(markupEntityChange.MarkupEntityType);
                    foreach (var markupEntity in markupEntityChange.MarkupEntities)
                    {
                        mec.AttachMarkupEntity(markupEntity);
                    }
                    break;

                case MarkupEntityModifier.Detach:
                    // For detach, each entity's own type is looked up in the view markup
                    // collection, so one record can remove entities of mixed types. Cleanup then
                    // runs once, after all detaches, with the full entity list.
                    foreach (var markupEntity in markupEntityChange.MarkupEntities)
                    {
                        MarkupEntityType type = viewMarkupCollection.GetMarkupEntityType(markupEntity);
                        viewMarkupCollection.GetMarkupEntityCollection(type).DetachMarkupEntity(markupEntity);
                    }
                    viewMarkupCollection.CleanupAfterTransactionDetach(markupEntityChange.MarkupEntities);
                    break;

                default:
                    throw new ArgumentException("Invalid markupEntityChange.Modifier type.");
            }
        }

        private void ProcessMarkupEntityStateChange(MarkupEntityStateChange markupEntityStateChange)
        {
            foreach (MarkupEntity markupEntity in markupEntityStateChange.MarkupEntities)
            {
                var type = viewMarkupCollection.GetMarkupEntityType(markupEntity);
                // Each entity's collection is found through its own type, and every entity in the
                // record receives the same state.
                viewMarkupCollection.GetMarkupEntityCollection(type).SetMarkupEntityState(markupEntity, markupEntityStateChange.State);
            }
        }

        private void ProcessDynamicClippingPlaneStateChange(DynamicClippingPlaneStateChange dynamicClippingPlaneStateChange)
        {
            int identifier;
            // A state change for a plane with no stored identifier, because it was never attached
            // or was already detached, is dropped without error.
            if (clippingPlaneToIndexIdentifier.TryGetValue(dynamicClippingPlaneStateChange.Plane, out identifier))
            {
                // Starts as Default, so a public state outside the three listed cases maps to the
                // interop Default instead of throwing.
                Data.Interop.DynamicClippingPlaneState state = Data.Interop.DynamicClippingPlaneState.Default;
                switch (dynamicClippingPlaneStateChange.State)
                {
                    case DynamicClippingPlaneState.Default:
                        state = Data.Interop.DynamicClippingPlaneState.Default;
                        break;
                    case DynamicClippingPlaneState.Selected:
                        state = Data.Interop.DynamicClippingPlaneState.Selected;
                        break;
                    case DynamicClippingPlaneState.Dragging:
                        state = Data.Interop.DynamicClippingPlaneState.Dragging;
                        break;
                }

                geometricModel.SetDynamicClippingPlaneState(identifier, state);
            }
        }

        private void ProcessDynamicClippingPlaneChange(DynamicClippingPlaneChange dynamicClippingPlaneChange)
        {
            var plane = dynamicClippingPlaneChange.Plane;
            var modifier = dynamicClippingPlaneChange.Modifier;
            switch (modifier)
            {
                case DynamicClippingPlaneModifier.Attach:
                    // The model assigns the identifier, and storing it in both maps lets later
                    // records find it by plane. Dictionary.Add throws ArgumentException if the
                    // same plane or identifier is already stored, for example on a second attach
                    // of the same plane.
                    int identifier = geometricModel.CreateDynamicClippingPlane(plane.Position, plane.Direction);
                    indexIdentifierToClippingPlanes.Add(identifier, plane);
                    clippingPlaneToIndexIdentifier.Add(plane, identifier);
                    break;

                case DynamicClippingPlaneModifier.Detach:
                    int id;
                    // Detaching an unknown plane is ignored. For a known plane, the model plane is
                    // deleted first and then both map entries are removed.
                    if (clippingPlaneToIndexIdentifier.TryGetValue(plane, out id))
                    {
                        geometricModel.DeleteDynamicClippingPlane(id);
                        indexIdentifierToClippingPlanes.Remove(id);
                        clippingPlaneToIndexIdentifier.Remove(plane);
                    }
                    break;

                case DynamicClippingPlaneModifier.Update:
                    int identifierForUpdate;
                    // Updating an unknown plane is ignored. For a known plane, its current
                    // position and direction are sent under the existing identifier, and the maps
                    // stay unchanged.
                    if (clippingPlaneToIndexIdentifier.TryGetValue(plane, out identifierForUpdate))
                    {
                        geometricModel.UpdateClippingPlane(identifierForUpdate, plane.Position, plane.Direction);
                    }
                    break;

                default:
                    throw new ArgumentException("Invalid argument for DynamicClippingPlaneChange.Modifier");
            }
        }

        private void ProcessReferenceObjectDynamicStateChange(ReferenceObjectDynamicStateChange referenceObjectDynamicStateChange)
        {
            // GetReferenceObjectIds builds the full id list before returning and throws
            // KeyNotFoundException for an object held by no stored reference file. So if any
            // object is unknown, no state is set at all.
            var referenceObjectIds = referenceObjectStorage.GetReferenceObjectIds(referenceObjectDynamicStateChange.ReferenceObjects);
            // Throws ArgumentOutOfRangeException for a state with no mapping. Several tool states
            // collapse onto one interop state here.
            var state = referenceObjectDynamicStateChange.State.ToInteropType();
            geometricModel.SetReferenceObjectStates(referenceObjectIds, state);
        }

        private void ProcessStatePresentationChange(StatePresentationChange statePresentationChange)
        {
            // Sets how a whole state is presented rather than changing any object: the converted
            // state is paired with the converted color presentation.
            var state = statePresentationChange.State.ToInteropType();
            var colorPresentation = statePresentationChange.ColorPresentation.ToInteropType();
            geometricModel.SetReferenceObjectStatePresentation(state, colorPresentation);
        }
    }
}
