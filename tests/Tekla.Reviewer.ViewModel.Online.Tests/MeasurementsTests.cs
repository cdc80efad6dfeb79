/*
 * Adds a distance measurement through the composed Measurements part against a mocked 3D
 * workspace. It checks the markup that is drawn, the lookup from marker back to measurement, and
 * removal on Clear. The markups mock captures the entity passed to Add and returns one marker.
 * That marker's Equals is reference equality, so GetMeasurement can match only that exact object.
 */
using System.ComponentModel.Composition;
using System.ComponentModel.Composition.Hosting;
using System.Linq;
using Moq;
using Tekla.BIM.Quantities;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.Reviewer.MeasurementGraphics;
using Tekla.Reviewer.Primitives;
using Tekla.Reviewer.ViewModel.Measurements;
using Xunit;

namespace Tekla.Reviewer.ViewModel.Online.Tests
{
    public class MeasurementsTests
    {
        /// <summary>
        /// A point pick at a model corner, used for both ends of the measurement.
        /// </summary>
        private static MeasurementPick Corner(double x, double y, double z)
        {
            return new MeasurementPick { Type = MeasurementPick.PickTypes.Point, PointType = MeasurementPick.PickPointType.CornerPoint, Point = new Vector3(x, y, z) };
        }

        [Fact]
        public void AMeasuredDistanceIsDrawnWithItsLengthAndFoundByItsMarker()
        {
            var workspace = new Mock<IWorkspace>();
            var markups = new Mock<IWorkspaceMarkups>();
            var marker = new Mock<IMarkup>();
            marker.SetupProperty(m => m.DataObject);
            // Equals holds only for this same mock object.
            marker.Setup(m => m.Equals(It.IsAny<IMarkup>())).Returns<IMarkup>(other => ReferenceEquals(other, marker.Object));
            MarkupEntity drawn = null;
            markups.Setup(m => m.Add(It.IsAny<MarkupEntityType>(), It.IsAny<MarkupEntity>(), It.IsAny<VisualState?>()))
                .Callback<MarkupEntityType, MarkupEntity, VisualState?>((t, e, s) => drawn = e).Returns(marker.Object);
            workspace.Setup(w => w.Markups).Returns(markups.Object);
            // The Measurements class is looked up by its full name and added as the only part
            // besides the graphics factory assembly.
            var container = new CompositionContainer(new AggregateCatalog(
                new AssemblyCatalog(typeof(IMeasurementGraphicsFactory).Assembly),
                new TypeCatalog(typeof(IMeasurements).Assembly.GetType("Tekla.Reviewer.ViewModel.Measurements.Measurements"))));
            container.ComposeExportedValue(workspace.Object);
            var measurements = container.GetExportedValue<IMeasurements>();
            // Corners 600 and 800 apart give 1000 mm by Pythagoras. The format "0" writes no
            // decimals, so the label must contain "1000".
            var measurement = new Measurement { Start = Corner(0, 0, 0), End = Corner(600, 800, 0), UnitType = LengthUnit.Millimeter, QuantityUnitFormat = "0" };

            measurements.Add(measurement);

            // Reads every text the drawn entity carries; exactly one is expected.
            var text = ((MarkupEntityMultiMaterial)drawn).MarkupTextsIdCollection.Select(id =>
            {
                PositionVector location; Vector2 offset; string t;
                ((MarkupEntityMultiMaterial)drawn).GetMarkupText(id, out location, out offset, out t);
                return t;
            }).Single();
            Assert.Contains("1000", text);
            Assert.Same(measurement, measurements.GetMeasurement(marker.Object));
            Assert.Equal(1, measurements.Count);

            measurements.Clear();

            // Clear must hand Remove a collection holding just that marker, and the marker must
            // then map to no measurement.
            markups.Verify(m => m.Remove(It.Is<System.Collections.Generic.IEnumerable<IMarkup>>(r => r.Single() == marker.Object)));
            Assert.Null(measurements.GetMeasurement(marker.Object));
        }
    }
}
