namespace Tekla.Reviewer.Services
{
    using System;
    using System.Collections.Generic;
    using System.Drawing;
    using System.Linq;

    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;
    using Tekla.ModelSharingFoundation.GeometricModel;
    using Tekla.Reviewer;
    using Tekla.Reviewer.Primitives;

    /// <summary>
    /// Implements <see cref="IViewportContent"/>.
    /// </summary>
    public class ViewportContent : IViewportContent, IClippingPlanes, ITemporaryGraphics, IDisposable
    {
        /// <summary>
        /// Declares a delegate that must be used to handle the events signaled when a model is added, updated or removed from the viewport.
        /// </summary>
        /// <param name="models">Info about models.</param>
        public delegate void EventModelsChanged(IModelInfo models);

        #region Constructors

        /// <summary>
        /// Create a new instance
        /// </summary>
        public ViewportContent()
        {
            // Every markup style below is registered on this View, so it must exist before any of
            // the Set calls run.
            this.Model = new View();

            #region Markup appearance definitions

            // Only the location bitmap is set for AreaApprovedBox, with no per-state bitmaps, so
            // its marker looks the same whether default, active or selected.
            this.Model.SetMarkupLocationBitmap(MarkupEntityType.AreaApprovedBox, Resources.RedFlag);

            // AreaApprovedBox gets a Segment2 material, while every other type below uses
            // Segment3.
            this.Model.SetMarkupStateDefaultMaterialSegment2(MarkupEntityType.AreaApprovedBox, MarkupEntityState.Default, Color.Black, MarkupEntityLineWidth.Thin);

            // The approved line changes colour with state (red, pink, yellow), unlike the conflict
            // location types below, whose lines stay thin red in every state.
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.AreaApprovedLine, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thick);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.AreaApprovedLine, MarkupEntityState.Active, Color.Pink, MarkupEntityLineWidth.Thick);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.AreaApprovedLine, MarkupEntityState.Selected, Color.Yellow, MarkupEntityLineWidth.Thick);

            // Each markup type set up through SetMarkupStateLocationBitmap gets a bitmap for all
            // three states (Default, Active, Selected). A type added here with fewer states has no
            // image of its own for the states left out.
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.AreaDocumentRectangle, MarkupEntityState.Default, Resources.DocumentMark);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.AreaDocumentRectangle, MarkupEntityState.Active, Resources.DocumentMarkHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.AreaDocumentRectangle, MarkupEntityState.Selected, Resources.DocumentMarkSelected);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.Comment, MarkupEntityState.Default, Resources.NoteMark);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.Comment, MarkupEntityState.Active, Resources.NoteMarkHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.Comment, MarkupEntityState.Selected, Resources.NoteMarkSelected);

            // Each conflict location type differs only by its bitmap colour. The segment material
            // is the same thin red line in every state for all of them.
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationExisting, MarkupEntityState.Default, Resources.ConflictMarkYellow);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationExisting, MarkupEntityState.Active, Resources.ConflictMarkYellowHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationExisting, MarkupEntityState.Selected, Resources.ConflictMarkYellowSelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationExisting, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationExisting, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationExisting, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationNew, MarkupEntityState.Default, Resources.ConflictMarkRed);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationNew, MarkupEntityState.Active, Resources.ConflictMarkRedHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationNew, MarkupEntityState.Selected, Resources.ConflictMarkRedSelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationNew, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationNew, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationNew, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationReference, MarkupEntityState.Default, Resources.ConflictMarkGreen);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationReference, MarkupEntityState.Active, Resources.ConflictMarkGreenHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationReference, MarkupEntityState.Selected, Resources.ConflictMarkGreenSelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationReference, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationReference, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationReference, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOther, MarkupEntityState.Default, Resources.ConflictMarkGray);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOther, MarkupEntityState.Active, Resources.ConflictMarkGrayHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOther, MarkupEntityState.Selected, Resources.ConflictMarkGraySelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOther, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOther, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOther, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOutdated, MarkupEntityState.Default, Resources.ConflictMarkBlue);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOutdated, MarkupEntityState.Active, Resources.ConflictMarkBlueHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationOutdated, MarkupEntityState.Selected, Resources.ConflictMarkBlueSelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOutdated, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOutdated, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationOutdated, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Default, Resources.ConflictMarkOrange);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Active, Resources.ConflictMarkOrangeHighlighted);
            this.Model.SetMarkupStateLocationBitmap(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Selected, Resources.ConflictMarkOrangeSelected);

            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Default, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Active, Color.Red, MarkupEntityLineWidth.Thin);
            this.Model.SetMarkupStateDefaultMaterialSegment3(MarkupEntityType.LocationPotentiallyClosed, MarkupEntityState.Selected, Color.Red, MarkupEntityLineWidth.Thin);

            #endregion
        }

        #endregion

        #region IDisposable Members

        /// <summary>
        /// Releases resource used by this <see cref="ViewportContent"/>.
        /// </summary>
        public void Dispose()
        {
            // Clipping planes and temporary markups are detached before the View is disposed,
            // because both detach calls go through the View.
            ClearDynamicClippingPlanes();
            // ClearTemporaryGraphics empties the dictionary too, so a later call finds nothing
            // left to detach.
            this.ClearTemporaryGraphics();
            this.Model.Dispose();
        }

        #endregion

        #region IViewportContent Members

        /// <summary>
        /// Adds a reference file to the viewport.
        /// </summary>
        /// <param name="referenceFile">The reference file to be added.</param>
        /// <param name="transform">The transformation to be applied to the reference file.</param>
        public void AddModel(ReferenceFile referenceFile, Transform3 transform)
        {
            Require.ArgumentNotNull(referenceFile, "referenceFile");
            // A reference file that is already shown is skipped, so adding the same file twice
            // neither duplicates its objects nor changes its transform.
            if (!Model.ReferenceFiles.Contains(referenceFile))
            {
                // A fresh map is built for each call and never read afterwards.
                var materialMap = new Dictionary<ReferenceObject, Material>();
                this.Model.AddReferenceObjects(referenceFile, transform, referenceFile.ReferenceObjectCollection, null, materialMap);
            }
        }

        /// <summary>
        /// Updates a reference file in the viewport.
        /// </summary>
        /// <param name="referenceFile">The reference file to be updated.</param>
        /// <param name="transform">The transformation to be applied to the reference file.</param>
        public void UpdateModel(ReferenceFile referenceFile, Transform3 transform)
        {
            Require.ArgumentNotNull(referenceFile, "referenceFile");
            // Update does nothing for a file that is not shown, so it cannot be used to add a
            // model.
            if (Model.ReferenceFiles.Contains(referenceFile))
            {
                // All dynamic clipping planes are cleared, not just those tied to this file,
                // because its objects are about to be replaced.
                ClearDynamicClippingPlanes();
                var materialMap = new Dictionary<ReferenceObject, Material>();
                // Old objects are removed before the new ones are added, so the file is never
                // shown twice with two transforms.
                this.Model.RemoveReferenceObjects(Model.GetReferenceObjects(referenceFile));
                this.Model.AddReferenceObjects(referenceFile, transform, referenceFile.ReferenceObjectCollection, null, materialMap);
            }
        }

        /// <summary>
        /// Removes a reference file from the viewport.
        /// </summary>
        /// <param name="referenceFile">The reference file to be removed.</param>
        public void RemoveModel(ReferenceFile referenceFile)
        {
            Require.ArgumentNotNull(referenceFile, "referenceFile");
            if (Model.ReferenceFiles.Contains(referenceFile))
            {
                // Removing any one file clears every dynamic clipping plane in the view.
                ClearDynamicClippingPlanes();
                Model.RemoveReferenceObjects(Model.GetReferenceObjects(referenceFile));
            }
        }

        /// <summary>
        /// Adds a model to the viewport.
        /// </summary>
        /// <param name="modelInfo">Info about the model to be added.</param>
        public virtual void AddModel(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            if (modelInfo.ReferenceFile == null)
                throw new ArgumentException("The model does not contain a reference file.", "modelInfo");

            // ModelAdded is raised only when the file was not already shown. A repeated add is
            // silent.
            if (!Model.ReferenceFiles.Contains(modelInfo.ReferenceFile))
            {
                // Each axis is normalised so that the size of the placement comes only from Scale.
                // For example, AxisX (0,2,0) becomes (0,1,0), and Scale 2 then doubles the model.
                var transform = new Transform3(modelInfo.ModelFile.AxisX.GetNormalized(), modelInfo.ModelFile.AxisY.GetNormalized(), modelInfo.ModelFile.AxisZ.GetNormalized(),
                                               modelInfo.ModelFile.Position, modelInfo.ModelFile.Scale);
                this.AddModel(modelInfo.ReferenceFile, transform);

                // The delegate is a plain property, not an event, so assigning it replaces any
                // earlier handler. The null check is there because no handler may be set.
                if (this.ModelAdded != null)
                {
                    this.ModelAdded(modelInfo);
                }
            }
        }

        /// <summary>
        /// Updates a model in the viewport if the model is already added to the viewport.
        /// </summary>
        /// <param name="modelInfo">Info about the model to be updated.</param>
        public virtual void UpdateModel(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            if (modelInfo.ReferenceFile == null)
                throw new ArgumentException("The model does not contain a reference file.", "modelInfo");

            // ModelUpdated is raised only for a file that is already shown.
            if (Model.ReferenceFiles.Contains(modelInfo.ReferenceFile))
            {
                var transform = new Transform3(modelInfo.ModelFile.AxisX.GetNormalized(), modelInfo.ModelFile.AxisY.GetNormalized(), modelInfo.ModelFile.AxisZ.GetNormalized(),
                                               modelInfo.ModelFile.Position, modelInfo.ModelFile.Scale);
                this.UpdateModel(modelInfo.ReferenceFile, transform);

                if (this.ModelUpdated != null)
                {
                    this.ModelUpdated(modelInfo);
                }
            }
        }

        /// <summary>
        /// Removes a model from the viewport.
        /// </summary>
        /// <param name="modelInfo">Info about the model to be removed.</param>
        public virtual void RemoveModel(IModelInfo modelInfo)
        {
            if (modelInfo == null)
                throw new ArgumentNullException("modelInfo");

            if (modelInfo.ReferenceFile == null)
                throw new ArgumentException("The model does not contain a reference file.", "modelInfo");

            // ModelRemoved is raised only when something was actually removed.
            if (Model.ReferenceFiles.Contains(modelInfo.ReferenceFile))
            {
                this.RemoveModel(modelInfo.ReferenceFile);
                if (this.ModelRemoved != null)
                {
                    this.ModelRemoved(modelInfo);
                }
            }
        }

        #endregion

        /// <summary>
        /// Occurs when a model is added to this <see cref="ViewportContent"/>.
        /// </summary>
        public EventModelsChanged ModelAdded { get; set; }

        /// <summary>
        /// Occurs when a model is updated in this <see cref="ViewportContent"/>.
        /// </summary>
        public EventModelsChanged ModelUpdated { get; set; }

        /// <summary>
        /// Occurs when a model is removed from this <see cref="ViewportContent"/>.
        /// </summary>
        public EventModelsChanged ModelRemoved { get; set; }

        #region IClippingPlanes Members

        /// <summary>
        /// Gets the model
        /// </summary>
        public View Model { get; private set; }

        /// <summary>
        /// Add a clipping plane. It's recmmended that the clipping plane to be added is a sibling of one of the reference files
        /// so that the clipping plane and reference file can be manipulated together.
        /// </summary>
        /// <param name="dynamicClippingPlane">The dynamic clipping plane to be added.</param>
        public void AddDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
        {
            Model.AttachDynamicClippingPlane(dynamicClippingPlane);
        }

        /// <summary>
        /// Removes a clipping plane.
        /// </summary>
        /// <param name="dynamicClippingPlane">The dynamic clipping plane to be removed.</param>
        public void RemoveDynamicClippingPlane(DynamicClippingPlane dynamicClippingPlane)
        {
            this.Model.DetachDynamicClippingPlane(dynamicClippingPlane);
        }

        /// <summary>
        /// Enumerates dynamic clipping planes in this <see cref="ViewportContent"/>.
        /// </summary>
        public IEnumerable<DynamicClippingPlane> DynamicClippingPlanes
        {
            get
            {
                foreach (DynamicClippingPlane dynamicClippingPlane in Model.DynamicClippingPlanes)
                    yield return dynamicClippingPlane;
            }
        }

        /// <summary>
        /// Removes (detaches) all dynamic clipping planes from the clipping groups.
        /// In effect, the clipping planes are no longer used when displaying objects in the viewport.
        /// </summary>
        public void ClearDynamicClippingPlanes()
        {
            // A copy is taken with ToArray because detaching changes Model.DynamicClippingPlanes,
            // and enumerating it directly while detaching would change the collection mid-loop.
            foreach (DynamicClippingPlane dynamicClippingPlane in this.DynamicClippingPlanes.ToArray())
                this.Model.DetachDynamicClippingPlane(dynamicClippingPlane);
        }

        #endregion

        #region ITemporaryGraphics Members

        /// <summary>
        /// This records the type each markup was attached with, because detaching must be given
        /// that same type.
        /// </summary>
        private readonly Dictionary<MarkupEntity, MarkupEntityType> _temporaryGraphics = new Dictionary<MarkupEntity, MarkupEntityType>();

        /// <summary>
        /// Enumerates markups which are added in 3D view as temporary graphics.
        /// </summary>
        public IEnumerable<MarkupEntity> TemporaryGraphics
        {
            get { return _temporaryGraphics.Keys; }
        }

        /// <summary>
        /// Add a markup to 3D to view as temporary graphics
        /// </summary>
        /// <param name="markupEntity">Markup entity to add</param>
        public void AddTemporaryGraphics(MarkupEntity markupEntity)
        {
            // Markups added without a type are shown as AreaApprovedBox.
            AddTemporaryGraphics(markupEntity, MarkupEntityType.AreaApprovedBox);
        }

        /// <summary>
        /// Add a markup to 3D to view as temporary graphics
        /// </summary>
        /// <param name="markupEntity">Markup entity to add</param>
        /// <param name="type">Type of the markup</param>
        public void AddTemporaryGraphics(MarkupEntity markupEntity, MarkupEntityType type)
        {
            // A null markup is ignored rather than rejected.
            if (markupEntity != null)
            {
                MarkupEntityType temporaryGraphicsType;
                if (_temporaryGraphics.TryGetValue(markupEntity, out temporaryGraphicsType))
                {
                    // Re-adding a markup with the same type does nothing. With a different type,
                    // the markup is detached under its old type and attached under the new one, so
                    // it is never attached under both.
                    if (temporaryGraphicsType != type)
                    {
                        Model.DetachMarkupEntity(temporaryGraphicsType, markupEntity, false);
                        _temporaryGraphics[markupEntity] = type;
                        Model.AttachMarkupEntity(type, markupEntity, false);
                    }
                }
                else
                {
                    _temporaryGraphics.Add(markupEntity, type);
                    Model.AttachMarkupEntity(type, markupEntity, false);
                }
            }
        }

        /// <summary>
        /// Remove a markup to 3D to view as temporary graphics
        /// </summary>
        /// <param name="markupEntity">Markup entity to remove</param>
        public void RemoveTemporaryGraphics(MarkupEntity markupEntity)
        {
            if (markupEntity != null)
            {
                // Markups that were not added here are ignored, so removing one twice is harmless.
                if (_temporaryGraphics.ContainsKey(markupEntity))
                {
                    // The detach uses the type stored in the dictionary, not one supplied by the
                    // caller.
                    Model.DetachMarkupEntity(_temporaryGraphics[markupEntity], markupEntity, false);
                    _temporaryGraphics.Remove(markupEntity);
                }
            }
        }

        /// <summary>
        /// Remove all added markups
        /// </summary>
        public void ClearTemporaryGraphics()
        {
            // All markups are detached first and the dictionary is cleared afterwards, because
            // clearing it during the foreach would change the collection mid-loop.
            foreach (var item in _temporaryGraphics)
                Model.DetachMarkupEntity(item.Value, item.Key, false);
            _temporaryGraphics.Clear();
        }

        #endregion
    }
}
