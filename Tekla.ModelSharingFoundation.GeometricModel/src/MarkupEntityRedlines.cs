namespace Tekla.ModelSharingFoundation.GeometricModel
{
   using System;
   using System.Collections.Generic;
   using System.Drawing;

   using Tekla.Common.Geometry;
   using Tekla.ModelSharingFoundation.Data;
   using Tekla.ModelSharingFoundation.Data.Interop;

   /// <summary>
    /// Provides a way of communication with Tekla.ModelSharingFoundation.Data.Interop.RedlineLibrary,
    /// using Tekla.ModelSharingFoundation.Data.MarkupEntity managed objects,
    /// instead of Tekla.ModelSharingFoundation.Data.Interop.Redline native objects.
    /// </summary>
    internal class MarkupEntityRedlines
    {
        /// <summary>
        /// The redlineLibrary.
        /// </summary>
        private readonly RedlineLibrary redlineLibrary;

        /// <summary>
        /// The mapping of MarkupEntity markup entity objects
        /// into the relating collection of Redline redline objects
        /// created in redlineLibrary with the redline geometry obtained from the markup entity.
        /// </summary>
        private readonly Dictionary<MarkupEntity, List<Redline>> redLinesByMarkup = new Dictionary<MarkupEntity, List<Redline>>();

        /// <summary>
        /// Initializes a new instance of the MarkupEntityRedlines class.
        /// </summary>
        /// <param name="geometricModel">The geometric model to create and manage the underlying redlines.</param>
        public MarkupEntityRedlines(Tekla.ModelSharingFoundation.Data.Interop.GeometricModel geometricModel)
        {
            // Each instance owns its own redline library, created from the geometric model and
            // released in Dispose.
            redlineLibrary = geometricModel.CreateRedlineLibrary();
        }

        /// <summary>
        /// Sets a new markup target bitmap icon for the specified markup markup entity state.
        /// </summary>
        /// <param name="markupEntityState">The markup entity state to inform of a new markup target position bitmap.</param>
        /// <param name="bitmap">The bitmap location icon to be used when displayin markup selection targets or results in this markup state.</param>
        public void SetMarkupEntityStatePlacementBitmap(MarkupEntityState markupEntityState, Image bitmap)
        {
            // A copy of the image is passed, so the caller keeps ownership of the original and may
            // dispose it afterwards.
            redlineLibrary.SetRedlineStatePlacementBitmap(MarkupEntityStateToRedlineState(markupEntityState), new Bitmap(bitmap));
        }

        /// <summary>
        /// Sets a new material for the specified markup entity state.
        /// This material will be applied to each Seg3 segment added to this markup entity.
        /// However, you can individually override this material by redefining it with the method SetMarkupEntityMaterialSegment3.
        /// </summary>
        /// <param name="markupEntityState">The state of the markup entity in which to change the material of its segments3.</param>
        /// <param name="lineColor">The markup color of the segments3 in this markup entity.</param>
        /// <param name="lineWidth">The line width of the segments3 in this markup entity.</param>
        public void SetMarkupEntityStateDefaultMaterialSegment3(MarkupEntityState markupEntityState, Color lineColor, MarkupEntityLineWidth lineWidth)
        {
            // This changes the state-wide default, so it reaches every redline that is in, or
            // later enters, that state.
            redlineLibrary.SetRedlineStateMaterialSegment3(MarkupEntityStateToRedlineState(markupEntityState), lineColor, LineWidthToRedlineWidth(lineWidth));
        }

        /// <summary>
        /// Sets a new material for the specified markup entity state.
        /// This material will be applied to each Seg2 segment added to this markup entity.
        /// However, you can individually override this material by redefining it with the method SetMarkupEntityMaterialSegment2.
        /// </summary>
        /// <param name="markupEntityState">The state of the markup entity in which to change the material of its segments2.</param>
        /// <param name="lineColor">The markup color of the segments2 in this markup entity.</param>
        /// <param name="lineWidth">The line width of the segments2 in this markup entity.</param>
        public void SetMarkupEntityStateDefaultMaterialSegment2(MarkupEntityState markupEntityState, Color lineColor, MarkupEntityLineWidth lineWidth)
        {
            redlineLibrary.SetRedlineStateMaterialSegment2(MarkupEntityStateToRedlineState(markupEntityState), lineColor, LineWidthToRedlineWidth(lineWidth));
        }

        /// <summary>
        /// Sets a new text material for the specified markup entity state.
        /// This text material will be applied to each 2D text added to this markup entity.
        /// However, you can individually override both this text material and the text alignment factor by redefining them with the method SetMarkupText.
        /// </summary>
        /// <param name="markupEntityState">The state of the markup entity in which to change the text properties of its markup texts.</param>
        /// <param name="textColor">The text color.</param>
        /// <param name="backgroundColor">The text background color.</param>
        /// <param name="fontPixelSize">The text font pixel size.</param>
        /// <param name="fontName">The text font name.</param>
        public void SetMarkupEntityStateDefaultMaterialText(MarkupEntityState markupEntityState, Color textColor, Color backgroundColor, int fontPixelSize, string fontName)
        {
            redlineLibrary.SetRedlineStateMaterialText(MarkupEntityStateToRedlineState(markupEntityState), textColor, backgroundColor, fontPixelSize, fontName);
        }

        /// <summary>
        /// Attach a Tekla.ModelSharingFoundation.Data.MarkupEntity
        /// to the geometric model, creating and managing the underlying graphic redlines
        /// built with the geometry of the markup entity.
        /// </summary>
        /// <param name="markupEntity">The markup entity to be geometrically created and managed by the geometric model.</param>
        public void AttachMarkupEntity(MarkupEntity markupEntity)
        {
            // Indexer assignment replaces any earlier entry, so attaching the same entity twice
            // drops the old list without deleting its redlines from the library.
            redLinesByMarkup[markupEntity] = new List<Redline>();

            // Only multi-material entities contribute segments and texts; any other entity gets at
            // most the target-point redline below.
            if (markupEntity is MarkupEntityMultiMaterial)
            {
                // The redline creation process when dealing with multi material markup entities:
                // Each group of Seg2, each group of Seg3 and each 2D text is created in a separated redline.
                MarkupEntityMultiMaterial multiMaterial = markupEntity as MarkupEntityMultiMaterial;

                // Shared by the segment and text loops; each call's out argument overwrites it
                // before use.
                PositionVector planeOrigin;
                foreach (int segments2Id in multiMaterial.Segments2IdCollection)
                {
                    // One redline per segment group lets each group keep its own material within
                    // the entity.
                    Redline redline = redlineLibrary.CreateRedline();
                    IEnumerable<Segment2> segments2 = multiMaterial.GetSegments2(segments2Id, out planeOrigin);
                    redline.AddSegments25(planeOrigin, segments2);
                    redLinesByMarkup[markupEntity].Add(redline);
                }

                foreach (int segments3Id in multiMaterial.Segments3IdCollection)
                {
                    Redline redline = redlineLibrary.CreateRedline();
                    IEnumerable<Segment3> segments3 = multiMaterial.GetSegments3(segments3Id);
                    foreach (Segment3 segment3 in segments3)
                    {
                        // Segments of extent 0.01 or less are skipped; a group made only of such
                        // segments still yields an empty redline in the list.
                        if (segment3.Extent > .01)
                        {
                            redline.AddSegment3(segment3);
                        }
                    }

                    redLinesByMarkup[markupEntity].Add(redline);
                }

                // Each text gets its own redline so its alignment factor and string stay separate
                // from other texts.
                foreach (int markupTextId in multiMaterial.MarkupTextsIdCollection)
                {
                    Redline redline = redlineLibrary.CreateRedline();
                    Vector2 alignmentFactor;
                    string textString;
                    multiMaterial.GetMarkupText(markupTextId, out planeOrigin, out alignmentFactor, out textString);
                    redline.SetText25(planeOrigin, alignmentFactor, textString);
                    redLinesByMarkup[markupEntity].Add(redline);
                }
            }

            // In addition to the previous process of geometric line object creation, markup entity has a Position property
            // that needs to be represented by a target point, which will be created in an additional redline.
            if (markupEntity.Position.HasValue)
            {
                Redline redline = redlineLibrary.CreateRedline();
                redline.SetTargetPoint(markupEntity.Position.Value);
                redLinesByMarkup[markupEntity].Add(redline);
            }

            // After being attached, the markup entity starts in the Normal state.
            foreach (Redline redline in redLinesByMarkup[markupEntity])
            {
                redlineLibrary.SetRedlineState(redline, RedlineState.Normal);
            }
        }

        /// <summary>
        /// Detach a Tekla.ModelSharingFoundation.Data.MarkupEntity from the geometric model,
        /// destroying the underlying graphic redlines built with the geometry of the markup entity,
        /// and removing this markup entunty form the model's geometric model.
        /// </summary>
        /// <param name="markupEntity">The markup entity stop be detached from the geometric model.</param>
        public void DetachMarkupEntity(MarkupEntity markupEntity)
        {
            // Throws KeyNotFoundException if the entity was never attached or is already detached.
            foreach (Redline redline in redLinesByMarkup[markupEntity])
            {
                redlineLibrary.DeleteRedline(redline);
            }

            // Removed only after all redlines are deleted, so a failing delete leaves the entry in
            // place.
            redLinesByMarkup.Remove(markupEntity);
        }

        /// <summary>
        /// Sets a new state for a markup entity, changing their visualization properties like color or width of lines,
        /// and visibility only in certain camera ranges.
        /// </summary>
        /// <param name="markupEntity">The markup entity to update its visualization state into the one being informed in the new state.</param>
        /// <param name="markupEntityState">The new markup entity state.</param>
        public void SetMarkupEntityState(MarkupEntity markupEntity, MarkupEntityState markupEntityState)
        {
            // An entity never attached throws KeyNotFoundException; one with an empty list changes
            // nothing.
            foreach (Redline redline in redLinesByMarkup[markupEntity])
            {
                redlineLibrary.SetRedlineState(redline, MarkupEntityStateToRedlineState(markupEntityState));
            }
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        public void Dispose()
        {
            // Dispose(true) releases the redline library; finalization is suppressed because the
            // work is done.
            this.Dispose(true);
            GC.SuppressFinalize(this);
        }

        /// <summary>
        /// Releases the resources used by this object.
        /// </summary>
        /// <param name="disposing"><value>True</value> if the object is being disposed, <value>False</value> if the object is being finalized.</param>
        protected virtual void Dispose(bool disposing)
        {
            // Only on an explicit Dispose call is the library released; the finalizer path touches
            // no managed objects.
            if (disposing)
            {
                // Dispose managed resources only.
                this.redlineLibrary.Dispose();
            }
        }

        /// <summary>
        /// Transforms a markup entity state into the corresponding redline state.
        /// </summary>
        /// <param name="markupEntityState">The markup entity state to transform into a redline state.</param>
        /// <returns>The corresponding redline state.</returns>
        private static RedlineState MarkupEntityStateToRedlineState(MarkupEntityState markupEntityState)
        {
            // Each state maps one to one; any undefined enum value cast into the type throws
            // instead of picking a default.
            switch (markupEntityState)
            {
                case MarkupEntityState.Normal:
                    return RedlineState.Normal;

                case MarkupEntityState.Highlighted:
                    return RedlineState.Highlighted;

                case MarkupEntityState.Selected:
                    return RedlineState.Selected;

                default:
                    throw new ArgumentOutOfRangeException("markupEntityState");
            }
        }

        /// <summary>
        /// Transforms a markup entity line width into the corresponding redline width.
        /// </summary>
        /// <param name="lineWitdh">The markup entity line width to transform into a redline width.</param>
        /// <returns>The corresponding redline width.</returns>
        private static RedlineWidth LineWidthToRedlineWidth(MarkupEntityLineWidth lineWitdh)
        {
            // Unlike the state mapping, unknown widths do not throw; anything not 2, 4 or 8 falls
            // through to width 1.
            if (lineWitdh == MarkupEntityLineWidth.LineWidth2)
            {
                return RedlineWidth.Width2;
            }

            if (lineWitdh == MarkupEntityLineWidth.LineWidth4)
            {
                return RedlineWidth.Width4;
            }

            if (lineWitdh == MarkupEntityLineWidth.LineWidth8)
            {
                return RedlineWidth.Width8;
            }

            return RedlineWidth.Width1;
        }
    }
}
