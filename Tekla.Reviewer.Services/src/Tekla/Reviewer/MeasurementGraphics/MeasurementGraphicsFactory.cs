/*
 * Chooses a measurement graphics provider for a start and end pick and hands the work to it. The
 * constructor fills a provider list, and both CreateGraphics and GetMeasurementPoints take the
 * first provider whose CanCreateGraphics accepts the pair, so list order decides which provider
 * wins when several match. The supported pick type properties combine every provider's start or
 * end types with bitwise OR. The list is read on every call, so replacing it through the setter
 * changes both provider selection and the reported pick types.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using System.ComponentModel.Composition;
using Tekla.BIM.Quantities;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Services.MeasurementGraphics.Providers;
using Tekla.Common.Geometry;

namespace Tekla.Reviewer.MeasurementGraphics
{
    [Export(typeof (IMeasurementGraphicsFactory))]
    internal sealed class MeasurementGraphicsFactory : IMeasurementGraphicsFactory
    {
        public MeasurementGraphicsFactory()
        {
            // The order of these nine providers matters, because lookups stop at the first
            // provider that accepts the pick pair.
            MeasurementGraphicsProviders = new List<IMeasurementGraphicsProvider>
                                           {
                                               new MeasurementGraphicsEdgeEdge(),
                                               new MeasurementGraphicsEdgeFace(),
                                               new MeasurementGraphicsEdgePoint(),
                                               new MeasurementGraphicsFaceEdge(),
                                               new MeasurementGraphicsFaceFace(),
                                               new MeasurementGraphicsFacePoint(),
                                               new MeasurementGraphicsPointEdge(),
                                               new MeasurementGraphicsPointFace(),
                                               new MeasurementGraphicsPointPoint(),
                                           };
        }

        #region IMeasurementGraphicsFactory Members

        public MarkupEntity CreateGraphics(PickResult startPick,
                                           PickResult endPick,
                                           MeasurementGraphicsState state,
                                           LengthUnit unitType,
                                           string format)
        {
            if (startPick == null)
            {
                throw new ArgumentNullException("startPick");
            }
            if (endPick == null)
            {
                throw new ArgumentNullException("endPick");
            }
            
            // FirstOrDefault yields null when no provider accepts the pair; if the provider list
            // itself was set to null, this call throws ArgumentNullException.
            IMeasurementGraphicsProvider provider = MeasurementGraphicsProviders.FirstOrDefault(
                i =>
                i.CanCreateGraphics(startPick, endPick));
            if (provider == null)
            {
                // Null means no provider accepts this combination of picks, so callers must handle
                // a missing entity.
                return null;
            }
            // State, unit type and format are passed through unchanged; the provider alone decides
            // how they are used.
            return provider.CreateGraphics(startPick, endPick, state, unitType, format);
        }

        public bool GetMeasurementPoints(PickResult startPick, PickResult endPick,
                                              out Vector3 startMeasure, out Vector3 endMeasure)
        {
            if (startPick == null)
            {
                throw new ArgumentNullException("startPick");
            }
            if (endPick == null)
            {
                throw new ArgumentNullException("endPick");
            }
            
            IMeasurementGraphicsProvider provider = MeasurementGraphicsProviders.FirstOrDefault(
                i =>
                i.CanCreateGraphics(startPick, endPick));
            if (provider != null)
            {
                return provider.GetMeasurementPoints(startPick, endPick, out startMeasure, out endMeasure);
            }
            // Out parameters must be assigned on every path, so both points are zeroed and false
            // reports that no measurement was possible.
            startMeasure = endMeasure = Vector3.Zero;
            return false;            
        }

        public PickTypes SupportedStartPickTypes
        {
            get
            {
                // Folding starts from PickTypes.None, so an empty provider list reports None;
                // otherwise the result is the union of every provider's start types.
                return MeasurementGraphicsProviders.Aggregate(PickTypes.None,
                                                              (current, measurementGraphicsProvider) =>
                                                              current | measurementGraphicsProvider.SupportedStartPickTypes);
            }
        }

        public PickTypes SupportedEndPickTypes
        {
            get
            {
                return MeasurementGraphicsProviders.Aggregate(PickTypes.None,
                                                              (current, measurementGraphicsProvider) =>
                                                              current | measurementGraphicsProvider.SupportedEndPickTypes);
            }
        }

        public IEnumerable<IMeasurementGraphicsProvider> MeasurementGraphicsProviders { get; set; }

        #endregion
    }
}
