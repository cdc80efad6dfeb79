/*
 * Keeps a ViewDX in step with a View's markups, grid planes, clipping planes and object states.
 * The constructor builds the markup, clipping-plane and grid-line handlers, with the latter two
 * sharing the markup handler. It then draws the view's current markups, grid planes and clipping
 * planes, and only after that opens the view's transaction log reader. Each Update call reads the
 * pending records and passes each one to the HandleRecord overload chosen at run time from the
 * record's type, reporting whether any record was read. Dispose stops the log reader.
 */
using System;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;
using Tekla.ModelSharingFoundation.InteropDx;
using System.Linq;

namespace Tekla.ModelSharingFoundation.Wpf
{
    class TransactionHandler : IDisposable
    {
        private readonly View view;
        private readonly EngineDX engineDx;
        private readonly ViewDX viewDx;
        private readonly ITransactionLogReader transactionLog;
        /// <summary>
        /// Shared with the clipping-plane and grid-line handlers, so all three draw markups through
        /// one set of graphic ids and lookups.
        /// </summary>
        private readonly MarkupsHandler markupsHandler;
        private readonly ClippingPlanesHandler clippingPlanesHandler;
        private readonly GridLineHandler gridLineHandler;

        public TransactionHandler(View view, EngineDX engineDx, ViewDX viewDx)
        {
            this.view = view;
            this.engineDx = engineDx;
            this.viewDx = viewDx;

            this.markupsHandler = new MarkupsHandler(viewDx);
            this.clippingPlanesHandler = new ClippingPlanesHandler(this.engineDx, this.viewDx, this.markupsHandler);
            this.gridLineHandler = new GridLineHandler(markupsHandler);

            // Existing markups are drawn through the short InsertMarkups overload, so they get
            // clipping on and no second-color override.
            foreach (var markupEntityType in this.view.MarkupEntityTypes)
            {
                // some markups are added to the "SelectMarkupHitResults" that are not MarkupEntityMultiMaterial, we only need the 
                // MarkupEntityMultiMaterial, so convert it to MarkupEntityMultiMaterial before draw it
                var markupEntityMultiMaterials = this.view.GetMarkupEntities(markupEntityType).OfType<MarkupEntityMultiMaterial>();

                markupsHandler.InsertMarkups(markupEntityType, markupEntityMultiMaterials);
            }

            foreach (var gridPlane in this.view.GridPlanes)
            {
                this.gridLineHandler.Attach(gridPlane);
            }

            // The world bounding box is computed here and again for each clipping plane change, so
            // the clipping handler always gets the current extent.
            this.clippingPlanesHandler.Attach(this.view.DynamicClippingPlanes, view.CalculateWorldBoundingBox());

            // The log reader is opened only after the initial drawing above is done.
            this.transactionLog = this.view.CreateTransactionLogReader();
        }

        /// <summary>
        /// Only stops the log reader; graphics drawn by the handlers stay in the view.
        /// </summary>
        public void Dispose()
        {
            transactionLog.Stop();
        }

        internal bool Update()
        {
            bool redrawNeeded = false;

            if (this.transactionLog != null)
            {
                foreach (var record in this.transactionLog.GetRecords())
                {
                    //This will call either:
                    //HandleRecord(ReferenceObjectDynamicStateChange record)
                    //or
                    //HandleRecord(MarkupEntityChange record)
                    // Or
                    // HandleRecord(MarkupEntityStateChange record)
                    // Or
                    // HandleRecord(DynamicClippingPlaneChange record)
                    // Or
                    // HandleRecord(DynamicClippingPlaneStateChange record)
                    // Or
                    // HandleRecord(GridPlaneChange record)
                    // Or
                    // HandleRecord(GridPlaneStateChange record)
                    // Or
                    // HandleRecord(StatePresentationChange record)
                    //depending on which record it is

                    this.HandleRecord((dynamic)record);
                    // Any record read sets the flag, including records handled by the overload
                    // that does nothing.
                    redrawNeeded = true;
                }
            }

            return redrawNeeded;
        }
        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.ReferenceObjectDynamicStateChange record)
        {
            // The record's state value, cast to int, serves as the state id in the view.
            var state = (int)record.State;
            ColorPresentationSettings colorPresentation;
            // Alpha is set only when the view has a customization for this state and its surface
            // color is an adjustment; the state change below is applied in every case.
            if (this.view.ColorPresentationCustomizations.TryGetValue(record.State, out colorPresentation))
            {
                var colorAdjustment = colorPresentation.SurfaceColor as ColorPresentationByAdjustment;
                if (colorAdjustment != null)
                {
                    viewDx.SetStateAlpha(state, colorAdjustment.AlphaComponent.InputOffset);
                }
            }

            // Reference objects are mapped to engine identifiers before the view marks them with
            // the state.
            var identifiers = engineDx.GetIdentifiers(record.ReferenceObjects);
            viewDx.SetStateChange(state, identifiers);
        }

        /// <summary>
        /// Attached inserts only the multi-material entities; any other modifier removes every
        /// given entity, and entities that were never drawn are skipped by the markup handler.
        /// </summary>
        private void HandleRecord(MarkupEntityChange record)
        {
            if (record.Modifier == MarkupEntityModifier.Attached)
            {
                var markupEntityMultiMaterials = record.MarkupEntities.OfType<MarkupEntityMultiMaterial>();
                this.markupsHandler.InsertMarkups(record.MarkupEntityType, markupEntityMultiMaterials);
            }
            else
            {
                var markupEntities = record.MarkupEntities;
                this.markupsHandler.RemoveMarkups(markupEntities);
            }
        }

        /// <summary>
        /// State changes are passed on only for multi-material entities, the only kind the markup
        /// handler draws.
        /// </summary>
        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.MarkupEntityStateChange record)
        {
            var markupEntityMultiMaterials = record.MarkupEntities.OfType<MarkupEntityMultiMaterial>();
            this.markupsHandler.SetState(record.State, markupEntityMultiMaterials);
        }

        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.DynamicClippingPlaneChange record)
        {
            // A freshly computed world bounding box is passed with each plane change.
            this.clippingPlanesHandler.Handle(record,view.CalculateWorldBoundingBox());
        }

        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.DynamicClippingPlaneStateChange record)
        {
            this.clippingPlanesHandler.Handle(record);
        }

        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.GridPlaneChange record)
        {
            this.gridLineHandler.Handle(record);
        }

        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.GridPlaneStateChange record)
        {
            this.gridLineHandler.SetState(record);
        }

        /// <summary>
        /// Unlike the dynamic state record, nothing is applied here, not even the state change,
        /// when the surface color is not an adjustment.
        /// </summary>
        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.StatePresentationChange record)
        {
            var colorAdjustment = record.ColorPresentation.SurfaceColor as ColorPresentationByAdjustment;
            if (colorAdjustment != null)
            {
                var state = (int)record.State;
                this.viewDx.SetStateAlpha(state, colorAdjustment.AlphaComponent.InputOffset);
                var identifiers = this.engineDx.GetIdentifiers(record.ReferenceObjects);
                this.viewDx.SetStateChange(state, identifiers);
            }
        }

        /// <summary>
        /// Fallback chosen at run time for records with no more specific overload; such records are
        /// read and ignored.
        /// </summary>
        private void HandleRecord(Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records.Record record)
        {
            //Handle more records types here if needed
        }
    }
}
