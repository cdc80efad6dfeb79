/*
 * Keeps one scene of reference models, markups, grid planes and dynamic clipping planes in step
 * with a native geometric model, and answers hit tests and picks against that scene. Reference
 * objects go straight into the native model and are mirrored in a local storage that maps native
 * ids back to objects. Object states, markups, grids and clipping planes are instead changed
 * through collections that share one transaction log, and the transaction handler's Process runs
 * after each such change. Three nullable boxes, one each for reference objects, markups and grid
 * lines, are merged into the world box, which is pushed to the native model and reported to
 * BoundingBoxChanged. Before each query, the camera values from callers become an orthogonal or
 * perspective camera or projection, and returned native ids are mapped back to reference objects.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.Drawing;
using System.Windows;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.Data.Interop;
using ReferenceFile = Tekla.ModelSharingFoundation.Data.ReferenceFile;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.GeometricModel
{
    /// <summary>
    /// Owns the native geometric model, the 2D symbol library and the markup collection, and
    /// releases all three on Dispose, so every instance must be disposed.
    /// </summary>
    public class View: IDisposable
    {
        #region Public Types

        /// <summary>
        /// Raised by AddReferenceObjects, UpdateReferenceObjects and RemoveReferenceObjects;
        /// markup, grid, state and clipping plane changes do not raise it.
        /// </summary>
        public event EventHandler<EventArgs> OnModelGeometryChanged;

        #endregion

        #region Public Interface

        /// <summary>
        /// Lists the files held in the reference object storage, which AddReferenceObjects fills;
        /// the storage is read on each call rather than cached here.
        /// </summary>
        public IEnumerable<ReferenceFile> ReferenceFiles { get { return referenceObjectStorage.ReferenceFiles; } }

        public IEnumerable<Data.ReferenceObject> ReferenceObjects { get { return referenceObjectStorage.ReferenceObjects; } }

        /// <summary>
        /// Returns the live collection; the same collection is what the markup hit tests and picks
        /// pass as their clipping planes.
        /// </summary>
        public IEnumerable<DynamicClippingPlane> DynamicClippingPlanes
        {
            get { return dynamicClippingPlanes; }
        }

        /// <summary>
        /// Built in the constructor over the view's native model and disposed together with the
        /// view.
        /// </summary>
        public SymbolLibrary2D SymbolLibrary2D { get; private set; }

        /// <summary>
        /// Read from the dynamic state collection that SetReferenceObjectStates and
        /// ResetForeignObjectStates write to.
        /// </summary>
        public IEnumerable<ReferenceObject> NonDefaultReferenceObjectStates
        {
            get { return referenceObjectDynamicStates.NonDefaultReferenceObjectStates; }
        }

        public IEnumerable<MarkupEntity> MarkupEntities
        {
            get { return viewMarkupCollection.MarkupEntities; }
        }

        /// <summary>
        /// Returns the live dictionary, not a copy. AddReferenceObjects replaces a file's entry on
        /// every call, so the transform, disabled layers and materials found here are those of the
        /// last call for that file.
        /// </summary>
        public IDictionary<ReferenceFile, ReferenceFileProperties> ReferenceFileProperties
        {
            get { return referenceFileProperties; }
        }

        public IEnumerable<MarkupEntity> NotNormalStateMarkupEntitys
        {
            get { return viewMarkupCollection.NotNormalStateMarkupEntities; }
        }

        public IEnumerable<MarkupEntityType> MarkupEntityTypes
        {
            get { return viewMarkupCollection.MarkupEntityTypes; }
        }

        public IEnumerable<GridPlane> GridPlanes
        {
            get { return gridPlanes.Items; }
        }

        /// <summary>
        /// Exposes the keys of the same dictionary that RebarGeometriesWithColors returns, so both
        /// properties always show the same set of geometries.
        /// </summary>
        [Obsolete("Use RebarGeometriesWithColors instead.")]
        public IEnumerable<RebarGeometry> RebarGeometries
        {
            get { return referenceObjectStorage.RebarGeometries.EntityColors.Keys; }
        }

        public IDictionary<RebarGeometry, Color> RebarGeometriesWithColors
        {
            get { return referenceObjectStorage.RebarGeometries.EntityColors; }
        }

        /// <summary>
        /// A plain delegate property rather than an event, so a caller assigning it replaces any
        /// earlier handler; TriggerBoundingBoxChanged calls it with the merged world box.
        /// </summary>
        public EventBoundingBoxChanged BoundingBoxChanged { get; set; }

        /// <summary>
        /// Starts as the dictionary given to the constructor or the ColorPresentationBimSight set,
        /// and SetReferenceObjectStatePresentation writes into this same dictionary.
        /// </summary>
        public IDictionary<ReferenceObjectState, ColorPresentationSettings> ColorPresentationCustomizations
        {
            get { return colorPresentationCustomizations; }
        }

        /// <summary>
        /// Each read wraps the native model's binding in a new ViewBinding object, so two reads do
        /// not return the same instance.
        /// </summary>
        public ViewBinding ViewBinding
        {
            get { return new ViewBinding(geometricModel.ViewBinding); }
        }

        public delegate void EventBoundingBoxChanged(AxisAlignedBox3 newWorldBoundingBox);

        /// <summary>
        /// Field initializers create the transaction log and the reference object storage before
        /// this body runs, which is why every collection built here can receive them. Passing null
        /// selects ColorPresentations.ColorPresentationBimSight; a dictionary that is passed is
        /// kept as given, without a copy.
        /// </summary>
        public View(Dictionary<ReferenceObjectState, ColorPresentationSettings> colorPresentation = null)
        {
            colorPresentationCustomizations = colorPresentation ?? ColorPresentations.ColorPresentationBimSight;

            geometricModel = new Data.Interop.GeometricModel();
            // Every configured state presentation is pushed to the native model, converted to its
            // interop form, before any geometry or collection is created.
            foreach (KeyValuePair<ReferenceObjectState, ColorPresentationSettings> pair in colorPresentationCustomizations)
            {
                var referenceObjectState = pair.Key;
                var colorPresentationSettings = pair.Value;
                geometricModel.SetReferenceObjectStatePresentation(referenceObjectState.ToInteropType(), colorPresentationSettings.ToInteropType());
            }

            SymbolLibrary2D = new SymbolLibrary2D(geometricModel);

            // Grid planes, markups, object states and clipping planes all write to this one
            // transaction log.
            gridPlanes = new GridPlanes(transactionLog);

            viewMarkupCollection = new ViewMarkupCollection(transactionLog, geometricModel);

            // The handler gets its own reader over the log together with the native model, the
            // storage and the markup collection; its Process is what the public mutators call
            // after changing a log-backed collection.
            geometricModelTransactionHandler = new GeometricModelTransactionHandler(transactionLog.CreateReader(),
                                                                                    geometricModel,
                                                                                    referenceObjectStorage,
                                                                                    viewMarkupCollection);

            referenceObjectDynamicStates = new ReferenceObjectDynamicStates(transactionLog);
            // Built last because it takes the handler's Process as a callback, and the handler
            // must already exist for that method group to be taken.
            dynamicClippingPlanes = new DynamicClippingPlanes(transactionLog, geometricModelTransactionHandler.Process);
        }

        /// <summary>
        /// Calculates the bounding box of all reference objects in the view
        /// </summary>
        /// <returns>Bounding box of the objects in the view</returns>
        public AxisAlignedBox3 CalculateWorldBoundingBox()
        {
            // The box covers markups and grid lines as well as reference objects. Each of the
            // three parts is nullable and stays null until that kind of content first sets it;
            // when the merged result is null, a default-constructed box is returned instead.
            var result = (referenceModelBoundingBox.MergeWith(markupsBoundingBox)).MergeWith(gridLinesBoundingBox);
            return result != null ? result.Value: new AxisAlignedBox3();
        }

        public void SetReferenceObjectStatePresentation(ReferenceObjectState referenceObjectState,
                                                        ColorPresentationSettings presentationSetting)
        {
            // The local dictionary is updated first so that ColorPresentationCustomizations
            // matches the record logged below.
            colorPresentationCustomizations[referenceObjectState] = presentationSetting;

            // The record carries the objects that are in this state right now, together with the
            // new settings; objects moved into the state later are not part of this record.
            var affectedRefObjects = referenceObjectDynamicStates.GetReferenceObjects(referenceObjectState);

            var record = new StatePresentationChange(referenceObjectState, presentationSetting, affectedRefObjects);
            transactionLog.AddRecord(record);

            geometricModelTransactionHandler.Process();
        }

        public void AddReferenceObjects(ReferenceFile referenceFile, AffineTransform3 transform,
                                        IEnumerable<ReferenceObject> referenceObjects, IEnumerable<string> disabledLayers,
                                        IEnumerable<KeyValuePair<ReferenceObject, Material>> referenceObjectsWithMaterial)
        {
            // Both checks run before anything changes, so a null file or object list leaves the
            // view untouched. disabledLayers is not checked here, and a null material list simply
            // results in an empty list below.
            if (referenceFile == null)
                throw new ArgumentNullException("referenceFile");
            if (referenceObjects == null)
                throw new ArgumentNullException("referenceObjects");

            // Any properties stored earlier for this file are replaced.
            referenceFileProperties[referenceFile] = new ReferenceFileProperties(transform, disabledLayers, referenceObjectsWithMaterial);

            // The ids come from the file rather than the storage, because the storage only learns
            // of these objects at the AddReferenceObjects call further down.
            var interopReferenceObjectIds = referenceFile.GetReferenceObjectIds(referenceObjects);

            List<KeyValuePair<ReferenceObjectId, Data.Material>> interopReferenceObjectsWithMaterial = new List<KeyValuePair<ReferenceObjectId, Data.Material>>();
            if (referenceObjectsWithMaterial != null)
            {
                // Each pair is translated to the native id of its object, while the material is
                // passed on unchanged.
                foreach (var pair in referenceObjectsWithMaterial)
                {
                    var referenceObject = pair.Key;
                    var material        = pair.Value;
                    var referenceObjectId = referenceFile.GetReferenceObjectId(referenceObject);
                    interopReferenceObjectsWithMaterial.Add(new KeyValuePair<ReferenceObjectId, Material>(referenceObjectId, material));
                }
            }

            IList<Tuple<RebarGeometry, Color>> rebarGeometries;
            // The native model receives the file, transform, ids, disabled layers and materials in
            // one call and returns the rebar geometries with their colours, which are then filed
            // under this file in the storage.
            geometricModel.SetReferenceObjects(referenceFile.InteropReferenceFile, transform,
                                               interopReferenceObjectIds,
                                               disabledLayers,
                                               interopReferenceObjectsWithMaterial,
                                               out rebarGeometries);

            referenceObjectStorage.AddReferenceObjects(referenceFile,interopReferenceObjectIds);
            referenceObjectStorage.RebarGeometries.AddRange(referenceFile, rebarGeometries);

            // The reference model box is read back from the native model after the update instead
            // of being computed here, so it covers everything the native model holds.
            referenceModelBoundingBox = geometricModel.WorldBoundingBox;

            // The bounding box notification runs before OnModelGeometryChanged, so handlers of the
            // event find the new world area already set on the native model.
            TriggerBoundingBoxChanged();
            TriggerModelGeometryChanged();
        }

        public void UpdateReferenceObjects(ReferenceFile referenceFile, AffineTransform3 transform,
                                        IEnumerable<ReferenceObject> referenceObjects, IEnumerable<string> disabledLayers,
                                        IEnumerable<KeyValuePair<ReferenceObject, Material>> referenceObjectsWithMaterial)
        {
            // Every object must already be registered for this file. The first unknown object
            // throws ArgumentException before anything changes. Example: if the file holds A and B
            // and the call passes B and C, then C throws and both A and B keep their current
            // settings.
            HashSet<ReferenceObject> existingReferenceObjects = new HashSet<ReferenceObject>(GetReferenceObjects(referenceFile));
            foreach (var ro in referenceObjects)
            {
                if (!existingReferenceObjects.Contains(ro))
                    throw new ArgumentException(String.Format("ReferenceObject {0} not yet added", ro), "referenceObjects");
            }
            // Once the objects are validated, the update does exactly what AddReferenceObjects
            // does, including replacing the file's properties and raising both notifications.
            AddReferenceObjects(referenceFile, transform, referenceObjects, disabledLayers, referenceObjectsWithMaterial);
        }

        public void RemoveReferenceObjects(IEnumerable<ReferenceObject> referenceObjects)
        {
            // A null list is a no-op and raises no events.
            if (referenceObjects == null)
                return;
            // The native ids are looked up from the storage before ClearReferenceObjects runs
            // below, because the storage holds the object-to-id mapping that this lookup reads.
            var interopReferenceObjectIds = referenceObjectStorage.GetReferenceObjectIds(referenceObjects);
            geometricModel.ClearReferenceObjects(interopReferenceObjectIds);
            referenceObjectStorage.ClearReferenceObjects(referenceObjects);            
            referenceObjectStorage.RebarGeometries.Remove(referenceObjects);

            // As in AddReferenceObjects, the box is read back from the native model after the
            // removal, and both notifications follow.
            referenceModelBoundingBox = geometricModel.WorldBoundingBox;
            TriggerBoundingBoxChanged();
            TriggerModelGeometryChanged();
        }

        public IEnumerable<ReferenceObject> GetReferenceObjects(ReferenceFile referenceFile)
        {
            return referenceObjectStorage.GetReferenceObjects(referenceFile);
        }

        public void SetReferenceObjectStates(IEnumerable<ReferenceObject> referenceObjects,
                                             ReferenceObjectState referenceObjectState)
        {
            // The state change is written to the transaction log by the dynamic state collection,
            // and Process then runs straight after it.
            referenceObjectDynamicStates.SetReferenceObjectStates(referenceObjects, referenceObjectState);
            geometricModelTransactionHandler.Process();
        }

        public ReferenceObjectState GetReferenceObjectState(ReferenceObject referenceObject)
        {
            return referenceObjectDynamicStates.GetReferenceObjectState(referenceObject);
        }

        public void ResetForeignObjectStates(IEnumerable<ReferenceObject> referenceObjects)
        {
            // Sets the given objects back to ReferenceObjectState.Default through the same path as
            // SetReferenceObjectStates.
            SetReferenceObjectStates(referenceObjects, ReferenceObjectState.Default);
        }

        public void AttachDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
        {
            // Like every log-backed mutator in this class, the method changes the collection first
            // and runs Process afterwards.
            dynamicClippingPlanes.AttachDynamicClippingPlane(dynamicClippingPlane);
            geometricModelTransactionHandler.Process();
        }

        public void DetachDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
        {
            dynamicClippingPlanes.DetachDynamicClippingPlane(dynamicClippingPlane);
            geometricModelTransactionHandler.Process();
        }

        public void SetDynamicClippingPlaneState(DynamicClippingPlane dynamicClippingPlane,
                                                 DynamicClippingPlaneState dynamicClippingPlaneState)
        {
            dynamicClippingPlanes.SetDynamicClippingPlaneState(dynamicClippingPlane, dynamicClippingPlaneState);
            geometricModelTransactionHandler.Process();
        }

        public DynamicClippingPlane HitTestDynamicClippingPlanesOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector,
                                                                           Vector2 viewPosition, Vector2 viewSize, double viewScale,
                                                                           out double distanceToHit)
        {
            // The orthogonal camera is built from the view scale; the clipping plane collection's
            // hit test fills distanceToHit.
            var camera = InteropCamera.FromOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewScale);
            var result = dynamicClippingPlanes.HitTest(camera, viewPosition, viewSize, out distanceToHit);

            return result;
        }

        public DynamicClippingPlane
            HitTestDynamicClippingPlanesPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector,
                                                    Vector2 viewPosition, Vector2 viewSize, double viewAngle,
                                                    out double distanceToHit)
        {
            // viewAngle is given in degrees and converted with Angle.FromDegrees; viewSize goes to
            // the camera as well as to the hit test.
            var camera = InteropCamera.FromPerspective(cameraLocation, cameraDirection, cameraUpVector,
                                                       viewSize, Angle.FromDegrees(viewAngle));
            var result = dynamicClippingPlanes.HitTest(camera, viewPosition, viewSize, out distanceToHit);

            return result;
        }

        public bool Contains(MarkupEntity markupEntity)
        {
            return viewMarkupCollection.Contains(markupEntity);
        }

        public IEnumerable<MarkupEntity> GetMarkupEntities(MarkupEntityType markupEntityType)
        {
            return viewMarkupCollection.GetMarkupEntities(markupEntityType);
        }

        public MarkupEntityType GetMarkupEntityType(MarkupEntity markupEntity)
        {
            return viewMarkupCollection.GetMarkupEntityType(markupEntity);
        }

        public void SetMarkupStates(IEnumerable<MarkupEntity> markupEntities,
                                    MarkupEntityState state)
        {
            viewMarkupCollection.SetMarkupStates(markupEntities, state);
            geometricModelTransactionHandler.Process();
        }

        public MarkupEntityState GetMarkupState(MarkupEntity markupEntity)
        {
            return viewMarkupCollection.GetMarkupState(markupEntity);
        }

        public void AttachMarkupEntities(MarkupEntityType markupEntityType,
                                         IEnumerable<MarkupEntity> markupEntities, bool recalculateBoundingBox = true)
        {
            // The entities are attached through the markup collection and Process runs before the
            // box is read, so the box includes the new entities.
            viewMarkupCollection.AttachMarkupEntities(markupEntityType, markupEntities);
            geometricModelTransactionHandler.Process();
            // The markup box grows by merging with the box of this type's whole collection, not
            // just the new entities.
            markupsBoundingBox = markupsBoundingBox.MergeWith(viewMarkupCollection.GetMarkupEntityCollection(markupEntityType).GetBoundingBox());

            // With false, the stored markup box is still updated but SetWorldArea and the
            // notification are skipped; the next call that triggers the box reports the stored
            // value.
            if (recalculateBoundingBox)
            {
                TriggerBoundingBoxChanged();
            }
        }
       
        public void DetachMarkupEntities(IEnumerable<MarkupEntity> markupEntities, bool recalculateBoundingBox = true)
        {
            viewMarkupCollection.DetachMarkupEntities(markupEntities);
            geometricModelTransactionHandler.Process();
            // Detaching can shrink the box, and merging cannot express that, so the markup box is
            // recomputed from all markups that remain.
            markupsBoundingBox = viewMarkupCollection.CalculateMarkupWorldBoundingBox();
            if (recalculateBoundingBox)
            {
                TriggerBoundingBoxChanged();
            }

        }

        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Orthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                        UnitVector3 cameraUpVector,
                                                                        Vector2 viewPosition, Vector2 viewSize, double viewScale,
                                                                        out double distanceToHit)
        {
            // The view's attached clipping planes are passed only when at least one exists;
            // otherwise null is passed to the hit test.
            var interopPlanes = dynamicClippingPlanes.Any() ? dynamicClippingPlanes : null;

            var viewProjection = ViewProjection.CreateOrhogonal(cameraLocation, cameraDirection, cameraUpVector,
                                                                 viewScale, viewSize);

            return viewMarkupCollection.HitTestMarkupEntitySegment3Orthogonal(viewProjection, viewPosition, interopPlanes,
                                                           out distanceToHit);
        }

        public MarkupEntityHitTestContext HitTestMarkupEntityOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                        UnitVector3 cameraUpVector,
                                                                        Vector2 viewPosition, Vector2 viewSize, double viewScale,
                                                                        out double distanceToHit)
        {
            var interopPlanes = dynamicClippingPlanes.Any() ? dynamicClippingPlanes : null;

            var viewProjection = ViewProjection.CreateOrhogonal(cameraLocation, cameraDirection, cameraUpVector,
                                                                 viewScale, viewSize);

            return viewMarkupCollection.HitTestMarkupEntityOrthogonal(viewProjection, viewPosition, interopPlanes,
                                                           out distanceToHit);
        }

        public MarkupEntityHitTestContext HitTestMarkupEntitySegment3Perspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                         UnitVector3 cameraUpVector, Vector2 viewPosition,
                                                                         Vector2 viewSize, double viewAngle,
                                                                         out double distanceToHit)
        {
            // Same as the orthogonal case, but the projection is perspective, built from viewAngle
            // in degrees and viewSize.
            var interopPlanes = dynamicClippingPlanes.Any() ? dynamicClippingPlanes: null;

            var viewProjection = ViewProjection.CreatePerspective(cameraLocation, cameraDirection,
                                                                 cameraUpVector, Angle.FromDegrees(viewAngle), viewSize);
            return viewMarkupCollection.HitTestMarkupEntitySegment3Perspective(viewProjection, viewPosition, interopPlanes, out distanceToHit);
        }

        public MarkupEntityHitTestContext HitTestMarkupEntityPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                         UnitVector3 cameraUpVector, Vector2 viewPosition,
                                                                         Vector2 viewSize, double viewAngle,
                                                                         out double distanceToHit)
        {
            var interopPlanes = dynamicClippingPlanes.Any() ? dynamicClippingPlanes: null;

            var viewProjection = ViewProjection.CreatePerspective(cameraLocation, cameraDirection,
                                                                cameraUpVector, Angle.FromDegrees(viewAngle), viewSize);
            return viewMarkupCollection.HitTestMarkupEntityPerspective(viewProjection, viewPosition, interopPlanes, out distanceToHit);
        }

        public IEnumerable<MarkupEntity> MarkupEntityPickOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                     UnitVector3 cameraUpVector,
                                                                     double viewScale, Vector2 viewSize, bool totallyInside,
                                                                     IEnumerable<DynamicClippingPlane> planes)
        {
            // Two plane sets reach the pick: the caller's planes, and the view's own attached
            // clipping planes when any exist.
            var interopPlanes    = dynamicClippingPlanes.Any() ? dynamicClippingPlanes : null;

            var viewProjection = ViewProjection.CreateOrhogonal(cameraLocation, cameraDirection, cameraUpVector,
                                                                 viewScale, viewSize);

            return viewMarkupCollection.MarkupEntityPickOrthogonal(viewProjection, totallyInside, planes, interopPlanes);
        }

        public IEnumerable<MarkupEntity> MarkupEntityPickPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                     UnitVector3 cameraUpVector,
                                                                     double viewAngle, Vector2 viewSize, bool totallyInside,
                                                                     IEnumerable<DynamicClippingPlane> planes)
        {
            var interopPlanes = dynamicClippingPlanes.Any() ? dynamicClippingPlanes: null;

            var viewProjection = ViewProjection.CreatePerspective(cameraLocation, cameraDirection,
                                                                cameraUpVector, Angle.FromDegrees(viewAngle), viewSize);

            return viewMarkupCollection.MarkupEntityPickPerspective(viewProjection, totallyInside, planes, interopPlanes);
        }

        public ReferenceObjectHitTestContext HitTestReferenceObjectOrthogonal(Vector3 cameraLocation,
                                                                              UnitVector3 cameraDirection,
                                                                              UnitVector3 cameraUpVector,
                                                                              Vector2 viewPosition,
                                                                              Vector2 viewSize,
                                                                              double viewScale, 
                                                                              double tolerance)
        {
            // The native hit test receives the storage's id-to-object lookup together with the
            // camera, position, view size and tolerance, and its result is returned unchanged.
            var camera = InteropCamera.FromOrthogonal(cameraLocation, cameraDirection,
                                                      cameraUpVector, viewScale);

            var result = geometricModel.HitTestReferenceObject(referenceObjectStorage.GetReferenceObjectById,
                                                               camera, viewPosition,
                                                               viewSize, tolerance);
            return result;
        }

        public ReferenceObjectHitTestContext HitTestReferenceObjectPerspective(Vector3 cameraLocation,
                                                                       UnitVector3 cameraDirection,
                                                                       UnitVector3 cameraUpVector,
                                                                       Vector2 viewPosition,
                                                                       Vector2 viewSize,
                                                                       double viewAngle,
                                                                       double tolerance)
        {
            // Differs from the orthogonal hit test only in the perspective camera, built from
            // viewSize and viewAngle in degrees.
            var camera = InteropCamera.FromPerspective(cameraLocation, cameraDirection,
                                                       cameraUpVector,
                                                       viewSize, Angle.FromDegrees(viewAngle));

            var result = geometricModel.HitTestReferenceObject(referenceObjectStorage.GetReferenceObjectById,
                                                               camera, viewPosition,
                                                               viewSize, tolerance);
            return result;
        }

        public IEnumerable<RebarGeometry> HitTestRebarGeometriesOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                           UnitVector3 cameraUpVector,
                                                                           Vector2 viewPosition, Vector2 viewSize,
                                                                           double viewScale, double distanceLimitInPixels)
        {
            var viewProjection = ViewProjection.CreateOrhogonal(cameraLocation, cameraDirection, cameraUpVector, viewScale, viewSize);

            // Rebars are hit-tested in the storage's rebar geometries, using the current object
            // states and the attached clipping planes; distanceLimitInPixels is forwarded
            // unchanged.
            var result = referenceObjectStorage.RebarGeometries.HitTestRebarGeometries(referenceObjectDynamicStates,
                                                                                       dynamicClippingPlanes,
                                                                                       viewProjection, viewPosition, distanceLimitInPixels);
            return result;
        }

        public IEnumerable<RebarGeometry> HitTestRebarGeometriesPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                            UnitVector3 cameraUpVector,
                                                                            Vector2 viewPosition, Vector2 viewSize,
                                                                            double viewAngle, double distanceLimitInPixels)
        {
            var viewProjection = ViewProjection.CreatePerspective(cameraLocation, cameraDirection, cameraUpVector,
                                                                  Angle.FromDegrees(viewAngle), viewSize);

            var result = referenceObjectStorage.RebarGeometries.HitTestRebarGeometries(referenceObjectDynamicStates,
                                                                                       dynamicClippingPlanes,
                                                                                       viewProjection, viewPosition, distanceLimitInPixels);
            return result;
        }

        public bool GeometryPickOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, UnitVector3 cameraUpVector, 
                                           Vector2 viewPosition, Vector2 viewSize, double viewScale, bool checkLines, 
                                           out Vector3 position, out UnitVector3? normal)
        {
            var camera = InteropCamera.FromOrthogonal(cameraLocation, cameraDirection,
                                                      cameraUpVector, viewScale);
            // Asks the native model for a single picked point; checkLines is forwarded unchanged.
            var pickResult = geometricModel.GeometryPickPoint(camera, viewPosition, viewSize, checkLines);

            // When nothing is hit, position is zero, normal is null and the method returns false.
            if (pickResult == null)
            {
                position = Vector3.Zero;
                normal = null;
                return false;
            }
            position = pickResult.Position;
            // A null normal is passed through as null.
            if (pickResult.Normal == null)
                normal = pickResult.Normal;
            else
            {
                // The normal is turned to face the camera: it is kept when it points against the
                // view direction and negated otherwise. Example: looking along (0,0,-1), a normal
                // of (0,0,-1) gives dot 1 and is returned as (0,0,1), while a normal of (0,0,1)
                // gives dot -1 and is kept. A dot of exactly 0 also negates.
                if (cameraDirection.Dot(pickResult.Normal.Value) < 0)
                    normal = pickResult.Normal;
                else
                    normal = -pickResult.Normal;
            }
            return true;
        }

        public bool GeometryPickPerspective(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                            UnitVector3 cameraUpVector, Vector2 viewPosition, Vector2 viewSize,
                                            double viewAngle, bool checkLines,
                                            out Vector3 position, out UnitVector3? normal)
        {
            // Same steps as the orthogonal point pick, except that the camera is perspective.
            var camera = InteropCamera.FromPerspective(cameraLocation, cameraDirection,
                                                            cameraUpVector,
                                                            viewSize, Angle.FromDegrees(viewAngle));
            var pickResult = geometricModel.GeometryPickPoint(camera, viewPosition, viewSize, checkLines);

            if (pickResult == null)
            {
                position = Vector3.Zero;
                normal = null;
                return false;
            }
            position = pickResult.Position;
            if (pickResult.Normal == null)
                normal = pickResult.Normal;
            else
            {
                if (cameraDirection.Dot(pickResult.Normal.Value) < 0)
                    normal = pickResult.Normal;
                else
                    normal = -pickResult.Normal;
            }
            return true;
        }

        public IDictionary<ReferenceObject, EntityGeometry> GeometryPickOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection, 
                                                                                   UnitVector3 cameraUpVector, double viewScale,
                                                                                   IEnumerable<DynamicClippingPlane> planes)
        {
            // Maps each picked native id to its reference object; ids that the storage does not
            // resolve are left out of the result.
            var result = new Dictionary<ReferenceObject, EntityGeometry>();

            var camera = InteropCamera.FromOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewScale);

            var pickResult = geometricModel.GeometryPick(camera, planes);

            foreach (var pair in pickResult)
            {
                var interopReferenceObjectId = pair.Key;
                var entityGeometry = pair.Value;

                var referenceObject = referenceObjectStorage.GetReferenceObjectById(interopReferenceObjectId);
                if (referenceObject != null)
                {
                    result.Add(referenceObject, entityGeometry);
                }
            }

            return result;            
        }

        public IDictionary<ReferenceObject, EntityGeometry> GeometryPickPerspective(Vector3 cameraLocation,
                                                                                    UnitVector3 cameraDirection,
                                                                                    UnitVector3 cameraUpVector,
                                                                                    Vector2 viewSize, double viewAngle,
                                                                                    IEnumerable<DynamicClippingPlane> planes)
        {
            // Perspective form of the geometry pick above; the filtering of unresolved ids is the
            // same.
            var result = new Dictionary<ReferenceObject, EntityGeometry>();

            var camera = InteropCamera.FromPerspective(cameraLocation, cameraDirection, cameraUpVector,
                                                            viewSize, Angle.FromDegrees(viewAngle));

            var pickResult = geometricModel.GeometryPick(camera, planes);

            foreach (var pair in pickResult)
            {
                var interopReferenceObjectId = pair.Key;
                var entityGeometry = pair.Value;

                var referenceObject = referenceObjectStorage.GetReferenceObjectById(interopReferenceObjectId);
                if (referenceObject != null)
                {
                    result.Add(referenceObject, entityGeometry);
                }
            }

            return result;
        }

        public IEnumerable<ReferenceObject> ReferenceObjectPickOrthogonal(Vector3 cameraLocation, UnitVector3 cameraDirection,
                                                                          UnitVector3 cameraUpVector, bool totallyInside,
                                                                          double viewScale,
                                                                          IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            var camera = InteropCamera.FromOrthogonal(cameraLocation, cameraDirection, cameraUpVector, viewScale);
            // Native pick results come first, with ids the storage cannot resolve dropped. Objects
            // picked from the storage's rebar geometries are appended after them.
            var interopReferenceObjectIds = geometricModel.ReferenceObjectPick(camera, clippingPlanes, totallyInside);

            var referenceObjects = new List<ReferenceObject>();
            foreach (var interopReferenceObjectId in interopReferenceObjectIds)
            {
                var referenceObject = referenceObjectStorage.GetReferenceObjectById(interopReferenceObjectId);
                if (referenceObject != null)
                {
                    referenceObjects.Add(referenceObject);
                }
            }

            // The rebar pick takes plain Plane3 values, so each clipping plane is rebuilt from its
            // direction and position.
            var planes = new List<Plane3>();
            foreach (var p in clippingPlanes)
            {
                planes.Add(new Plane3(p.Direction, p.Position));
            }

            referenceObjects.AddRange(referenceObjectStorage.RebarGeometries.ReferenceObjectPick(referenceObjectDynamicStates, 
                                                                                                 totallyInside, planes));

            return referenceObjects;
        }

        public IEnumerable<ReferenceObject> ReferenceObjectPickPerspective(Vector3 cameraLocation,
                                                                           UnitVector3 cameraDirection,
                                                                           UnitVector3 cameraUpVector, bool totallyInside,
                                                                           Vector2 viewSize, double viewAngle,
                                                                           IEnumerable<DynamicClippingPlane> clippingPlanes)
        {
            // Perspective form of the reference object pick above; the list is built in the same
            // order.
            var camera = InteropCamera.FromPerspective(cameraLocation, cameraDirection, cameraUpVector,
                                                            viewSize, Angle.FromDegrees(viewAngle));
            var interopReferenceObjectIds = geometricModel.ReferenceObjectPick(camera, clippingPlanes, totallyInside);

            var referenceObjects = new List<ReferenceObject>();

            foreach (var interopReferenceObjectId in interopReferenceObjectIds)
            {
                var referenceObject = referenceObjectStorage.GetReferenceObjectById(interopReferenceObjectId);
                if (referenceObject != null)
                {
                    referenceObjects.Add(referenceObject);
                }
            }

            var planes = new List<Plane3>();
            foreach (var p in clippingPlanes)
            {
                planes.Add(new Plane3(p.Direction, p.Position));
            }

            referenceObjects.AddRange(referenceObjectStorage.RebarGeometries.ReferenceObjectPick(referenceObjectDynamicStates,
                                                                                                 totallyInside, planes));

            return referenceObjects;
        }

        /// <summary>
        /// Cuts each mesh of every reference file with one plane and returns, for each object cut,
        /// its segments together with the mesh colour.
        /// </summary>
        public IDictionary<ReferenceObject, ClippedLineContainer> HitTestReferenceObjectsWithSinglePlane(Plane3 plane)
        {
            Dictionary<ReferenceObject, ClippedLineContainer> result = new Dictionary<ReferenceObject, ClippedLineContainer>();
            foreach (ReferenceFile referenceFile in ReferenceFiles)
            {
                // Objects whose bounding box does not meet the plane are ruled out first, so only
                // meshes of the remaining objects are intersected triangle by triangle.
                HashSet<ReferenceObject> hitReferenceObjects = HitTestReferenceObjects(referenceFile.ReferenceObjectCollection, plane);
                foreach (DrawableTriMesh tm in referenceFile.DrawableTriMeshCollection)
                {
                    ReferenceObject ro = tm.Object;
                    if (hitReferenceObjects.Contains(ro))
                    {
                        List<Segment3> lines = new List<Segment3>();
                        foreach (DrawableTriMesh.Triangle t in tm.Triangles)
                        {
                            // Each vertex is multiplied by 1.0E3 before the triangle is built, so
                            // a vertex (0.25, 1, 0) becomes (250, 1000, 0). Triangles that the
                            // plane misses give null and are skipped.
                            Segment3? seg = IntersectionTriangle3.IntersectionWith(new Triangle3(
                                tm.Vertices[t.V0] * 1.0E3, tm.Vertices[t.V1] * 1.0E3, tm.Vertices[t.V2] * 1.0E3), plane);

                            if (seg != null)
                            {
                                lines.Add(seg.Value);
                            }
                        }
                        // An object with no segments gets no entry. When several meshes belong to
                        // one object, each mesh with segments overwrites the entry, so the last
                        // such mesh wins.
                        if (lines.Count > 0)
                        {
                            var material = ConvertMaterial(tm.Material);
                            result[ro] = new ClippedLineContainer(material, lines);
                        }
                    }
                }
            }
            return result;
        }

        public void AttachGridPlane(GridPlane gridPlane)
        {
            // Attaching or detaching a grid plane runs Process and then recomputes the grid line
            // box from all attached planes, which also raises the bounding box change.
            gridPlanes.AttachGridPlane(gridPlane);
            geometricModelTransactionHandler.Process();
            RecalculateGridLinesBoundingBox();
        }

        public void DetachGridPlane(GridPlane gridPlane)
        {
            gridPlanes.DetachGridPlane(gridPlane);
            geometricModelTransactionHandler.Process();
            RecalculateGridLinesBoundingBox();
        }

        public void SetGridPlaneStates(GridPlane gridPlane, IDictionary<GridLine, GridLineState> newGridLineStates)
        {
            // Unlike attach and detach, changing line states leaves the grid line box as it is.
            gridPlanes.SetGridPlaneStates(gridPlane, newGridLineStates);
            geometricModelTransactionHandler.Process();
        }

        public IDictionary<GridLine, GridLineState> GetGridPlaneStates(GridPlane gridPlane)
        {
            // Returns the state dictionary that the grid plane collection holds for this plane.
            return gridPlanes.GridLineStates[gridPlane];
        }


        public void Dispose()
        {
            // Releases owned resources and suppresses finalization, following the standard dispose
            // pattern.
            Dispose(true);
            GC.SuppressFinalize(this);
        }      

        public ITransactionLogReader CreateTransactionLogReader()
        {
            // Each call creates a new reader over the shared log, separate from the reader the
            // handler was given.
            return transactionLog.CreateReader();
        }

        #endregion

        #region Internal Interface
        /// <summary>
        /// Rebuilds the grid line box from scratch on each call, so detached planes drop out of it.
        /// </summary>
        internal void RecalculateGridLinesBoundingBox()
        {
            AxisAlignedBox3? result = null;

            foreach (GridPlane gridPlane in gridPlanes.Items)
            {
                foreach (GridLine gridLine in gridPlane.GridLines)
                {
                    // Only lines that are GridLineSegment instances count; any other kind of grid
                    // line is skipped.
                    GridLineSegment gridLineSegment = gridLine as GridLineSegment;
                    if (gridLineSegment != null)
                    {
                        // The component-wise min and max give the segment's box whatever order its
                        // ends are in. Example: ends (0,5,0) and (10,2,3) give a min of (0,2,0)
                        // and a max of (10,5,3).
                        Vector3 min = Vector3.Min(gridLineSegment.Segment.NegativeEnd, gridLineSegment.Segment.PositiveEnd);
                        Vector3 max = Vector3.Max(gridLineSegment.Segment.NegativeEnd, gridLineSegment.Segment.PositiveEnd);

                        AxisAlignedBox3 bBox = new AxisAlignedBox3(min, max);
                        if(result != null)
                        {
                            result = result.Value.CreateMergedWith(bBox);
                        }
                        else
                        {
                            result = bBox;
                        }
                    }
                }
            }
            // The box stays null when no attached plane has a segment line, which leaves grids out
            // of the world box.
            gridLinesBoundingBox = result;
            TriggerBoundingBoxChanged();
        }

        #endregion

        #region Private Interface

        protected virtual void Dispose(bool disposing)
        {
            // Only the disposing path releases anything. The markup collection and the symbol
            // library, both built on the native model, are disposed before it.
            if (disposing)
            {
                if (viewMarkupCollection != null)
                    viewMarkupCollection.Dispose();

                if (SymbolLibrary2D != null)
                    SymbolLibrary2D.Dispose();

                if (geometricModel != null)
                    geometricModel.Dispose();
            }
        }

        /// <summary>
        /// A broad test only: it checks each object's axis-aligned bounding box against the plane,
        /// so a hit here does not mean the mesh itself is cut.
        /// </summary>
        private static HashSet<ReferenceObject> HitTestReferenceObjects(IEnumerable<ReferenceObject> referenceObjects, Plane3 plane)
        {
            HashSet<ReferenceObject> result = new HashSet<ReferenceObject>();
            foreach (ReferenceObject referenceObject in referenceObjects)
            {
                if (IntersectionAxisAlignedBox3.Intersects(referenceObject.BoundingBox, plane))
                {
                    result.Add(referenceObject);
                }
            }
            return result;
        }

        /// <summary>
        /// Only the colour of the mesh material is carried over to the container material.
        /// </summary>
        private static ClippedLineContainer.Material ConvertMaterial(DrawableTriMesh.DrawableMaterial material)
        {
            return new ClippedLineContainer.Material(material.Color);
        }
        
        private void TriggerBoundingBoxChanged()
        {
            // The native model receives the new area before the delegate runs, and it receives it
            // even when no handler is assigned.
            AxisAlignedBox3 worldBox = CalculateWorldBoundingBox();

            geometricModel.SetWorldArea(worldBox);
            if (BoundingBoxChanged != null)
            {
                BoundingBoxChanged(worldBox);
            }
        }      

        private void TriggerModelGeometryChanged()
        {
            // Raised with this view as the sender and a new EventArgs.
            if (OnModelGeometryChanged != null)
            {
                OnModelGeometryChanged(this, new EventArgs());
            }
        }

        #endregion

        #region Members

        private readonly Dictionary<ReferenceObjectState, ColorPresentationSettings> colorPresentationCustomizations;
        /// <summary>
        /// The native model, created and owned by this view and disposed with it.
        /// </summary>
        private readonly Data.Interop.GeometricModel geometricModel;
        private readonly DynamicClippingPlanes dynamicClippingPlanes;
        private readonly ReferenceObjectDynamicStates referenceObjectDynamicStates;
        /// <summary>
        /// Maps files and objects to native ids and back, and holds the rebar geometries with their
        /// colours for each file.
        /// </summary>
        private readonly ReferenceObjectStorage referenceObjectStorage = new ReferenceObjectStorage();

        /// <summary>
        /// The single log shared by the grid, markup, state and clipping plane collections; the
        /// handler and CreateTransactionLogReader read from it.
        /// </summary>
        private readonly TransactionLog transactionLog = new TransactionLog();
        private readonly GeometricModelTransactionHandler geometricModelTransactionHandler;

        private readonly Dictionary<ReferenceFile, ReferenceFileProperties> referenceFileProperties = new Dictionary<ReferenceFile, ReferenceFileProperties>();

        private readonly GridPlanes gridPlanes;

        private readonly ViewMarkupCollection viewMarkupCollection;

        /// <summary>
        /// The three parts of the world box; each one stays null until its kind of content first
        /// sets it.
        /// </summary>
        private AxisAlignedBox3? referenceModelBoundingBox;
        private AxisAlignedBox3? markupsBoundingBox;
        private AxisAlignedBox3? gridLinesBoundingBox;

        #endregion

        /// <summary>
        /// Reads straight from the file, so the meshes returned do not depend on what this view has
        /// added.
        /// </summary>
        public IEnumerable<DrawableTriMesh> GetDrawableTriMeshes(ReferenceFile referenceFile)
        {
            return referenceFile.DrawableTriMeshCollection;
        }

        public IDictionary<RebarGeometry, Color> GetRebarGeometries(ReferenceFile referenceFile)
        {
            // Returns the rebar geometries and colours that AddReferenceObjects filed under this
            // file in the storage.
            return referenceObjectStorage.RebarGeometries.Get(referenceFile);
        }
    }
}
