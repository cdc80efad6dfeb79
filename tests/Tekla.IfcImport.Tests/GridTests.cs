/*
 * Loads a grid sample through the reference-file manager and checks that each grid axis arrives as
 * a grid-axis attribute on an object typed as a grid. Each axis carries its tag, its U or V family
 * and a line segment in millimetres. Ends rounds coordinates to six decimals so that unit
 * conversion leaves no floating noise in the exact comparisons.
 */
using System;
using System.IO;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Xunit;

namespace Tekla.IfcImport.Tests
{
    public class GridTests
    {
        [Fact]
        public void TheAxesOfAGridComeThroughTheManagerAsGridAxisAttributesOfTheGridPlacedInMillimetres()
        {
            using (var manager = new ReferenceFileManager())
            {
                manager.AddPlugInsFromRegistry();
                using (ReferenceFile file = manager.LoadReferenceFile(Path.Combine(AppDomain.CurrentDomain.BaseDirectory, "Data", "grid.ifc")))
                {
                    var entries = file.AttributeCollection.Where(a => a.AttributeValue is Ifc2X3GridAxis).ToList();
                    // Distinct().Single() requires every axis attribute to belong to objects of
                    // one type, the grid.
                    Assert.Equal(ReferenceObjectTypeIfc.Grid, entries.Select(a => a.ReferenceObject.ReferenceObjectClass.TypeInFormat).Distinct().Single());
                    var axes = entries.Select(a => (Ifc2X3GridAxis)a.AttributeValue).ToList();
                    Assert.Equal(new[] { "1", "2", "3", "A", "B" }, axes.Select(a => a.AxisTag));
                    Assert.Equal(new[] { Ifc2X3GridAxisType.U, Ifc2X3GridAxisType.U, Ifc2X3GridAxisType.U, Ifc2X3GridAxisType.V, Ifc2X3GridAxisType.V }, axes.Select(a => a.AxisType).ToArray());
                    var lines = axes.Select(a => (Segment3)a.AxisGeometry).ToList();
                    // Axis 1 runs in Y from 1000 to 11000 at x = 1000, and axis 3 lies 12000
                    // further along X. Axis B runs in X at y = 10000, and all of them sit at
                    // height 3000.
                    Assert.Equal(new[] { 1000.0, 1000, 3000, 1000, 11000, 3000 }, Ends(lines[0]));
                    Assert.Equal(new[] { 13000.0, 1000, 3000, 13000, 11000, 3000 }, Ends(lines[2]));
                    Assert.Equal(new[] { 0.0, 10000, 3000, 14000, 10000, 3000 }, Ends(lines[4]));
                }
            }
        }

        private static double[] Ends(Segment3 line)
        {
            return new[] { line.NegativeEnd.X, line.NegativeEnd.Y, line.NegativeEnd.Z, line.PositiveEnd.X, line.PositiveEnd.Y, line.PositiveEnd.Z }.Select(v => Math.Round(v, 6)).ToArray();
        }
    }
}
