/*
 * Turns grid plane journal records into viewer markups. Each grid line becomes a start label, an
 * end label and a dash-dot line, all sent through the shared MarkupsHandler under a markup type
 * built from the plane's presentation. Attach fills two dictionaries keyed by grid line, and
 * Detach and SetState read them, so a plane must be attached before its state changes or its
 * detach arrive. A state change is applied only to lines whose state differs from the stored one,
 * and lines moving to the same state are grouped into a single handler call.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.GeometricModel.Journaling.Records;

namespace Tekla.ModelSharingFoundation.Wpf
{
    internal class GridLineHandler
    {
        /// <summary>
        /// Receives every insert, removal and state change made here.
        /// </summary>
        private readonly MarkupsHandler markupsHandler;

        /// <summary>
        /// Cache so planes that share one presentation reuse one markup type instead of building
        /// its materials again.
        /// </summary>
        private readonly Dictionary<GridPlanePresentation, MarkupEntityType> gridPresentations =
            new Dictionary<GridPlanePresentation, MarkupEntityType>();

        /// <summary>
        /// Each line has exactly three entries, in the order start label, end label, line, as built
        /// in Attach.
        /// </summary>
        private readonly Dictionary<GridLine, MarkupEntityMultiMaterial[]> gridMarkups =
            new Dictionary<GridLine, MarkupEntityMultiMaterial[]>();

        /// <summary>
        /// Last state applied to each line; it starts at Unknown on attach and lets SetState skip
        /// lines whose state has not changed.
        /// </summary>
        private readonly Dictionary<GridLine, GridLineState> gridLineState =
            new Dictionary<GridLine, GridLineState>();

        /// <summary>
        /// Lengths cycled by CreateLine along the line: even indices are drawn (200 and 50) and odd
        /// indices are gaps (130 each).
        /// </summary>
        private readonly double[] offsets = { 200.0, 130.0, 50.0, 130.0 };

        public GridLineHandler(MarkupsHandler markupsHandler)
        {
            this.markupsHandler = markupsHandler;
        }

        public void Handle(GridPlaneChange record)
        {
            // Modifiers other than Attach and Detach are ignored.
            switch (record.Modifier)
            {
                case GridPlaneModifier.Attach:
                    Attach(record.GridPlane);
                    break;
                case GridPlaneModifier.Detach:
                    Detach(record.GridPlane);
                    break;
            }
        }

        internal void SetState(GridPlaneStateChange record)
        {
            // Except compares key and state together, so a line already stored with the same state
            // drops out; grouping by the new state gives one pass per target state.
            foreach (var stateChanges in record
                .GridLinesStates
                .Except(gridLineState)
                .GroupBy(kvp => kvp.Value))
            {
                // Indexing throws KeyNotFoundException for a line that was never attached; null
                // entries are filtered out before they reach the handler.
                var markups = stateChanges.SelectMany(kvp => gridMarkups[kvp.Key])
                    .Where(m => m != null);

                markupsHandler.SetState(ConvertState(stateChanges.Key), markups);

                // Stored after the handler call, so a later record with the same state for these
                // lines is skipped.
                foreach (var pair in stateChanges)
                {
                    gridLineState[pair.Key] = stateChanges.Key;
                }
            }
        }

        private static MarkupEntityState ConvertState(GridLineState lineState)
        {
            // Only the two approval states carry over; every other value maps to Unknown.
            switch (lineState)
            {
                case GridLineState.Approved:
                    return MarkupEntityState.Approved;
                case GridLineState.ApprovedWithComments:
                    return MarkupEntityState.ApprovedWithComments;
                default:
                    return MarkupEntityState.Unknown;
            }
        }

        public void Attach(GridPlane gridPlane)
        {
            var toInsert = new List<MarkupEntityMultiMaterial>();
            // The explicit foreach cast treats each item of GridLines as a GridLineSegment.
            foreach (GridLineSegment gridLine in gridPlane.GridLines)
            {
                var bottomCenter = new PositionVector();

                var startMarker = new MarkupEntityMultiMaterial(bottomCenter);
                startMarker.AddMarkupText(
                    new PositionVector(gridLine.Segment.PositiveEnd),
                    new Vector2(gridLine.StartMark.OffsetX, gridLine.StartMark.OffsetY),
                    gridLine.StartMark.Label);
                toInsert.Add(startMarker);

                var endMarker = new MarkupEntityMultiMaterial(bottomCenter);
                endMarker.AddMarkupText(
                    new PositionVector(gridLine.Segment.NegativeEnd),
                    new Vector2(gridLine.EndMark.OffsetX, gridLine.EndMark.OffsetY),
                    gridLine.EndMark.Label);
                toInsert.Add(endMarker);

                var line = new MarkupEntityMultiMaterial(bottomCenter);
                line.AddSegments3(CreateLine(gridLine));
                toInsert.Add(line);

                // Dictionary.Add throws if the same line is attached again without a Detach in
                // between.
                gridMarkups.Add(gridLine,
                    new[]
                    {
                        startMarker,
                        endMarker,
                        line
                    });
                gridLineState.Add(gridLine, GridLineState.Unknown);
            }

            markupsHandler.InsertMarkups(
                GetMarkupType(gridPlane),
                toInsert,
                false); // Must not transform for grid lines, because we uses segments that are already in world space.
        }

        private IEnumerable<Segment3> CreateLine(GridLineSegment gridLine)
        {
            // The direction runs from PositiveEnd toward NegativeEnd, the same end where the start
            // label is placed.
            var total = gridLine.Segment.NegativeEnd - gridLine.Segment.PositiveEnd;
            var normalVector = total.GetNormalized();
            var totalLength = total.Length;
            var pos = gridLine.Segment.PositiveEnd;

            var i = 0;
            // Example for a line of length 600: pieces of 200 (drawn), 130, 50 (drawn) and 130,
            // then the last drawn piece is cut to the remaining 90 by Math.Min. A zero-length line
            // yields nothing.
            while (totalLength > 0)
            {
                // Wraps the index so the four-step pattern repeats along the whole line.
                if (offsets.Count() == i)
                {
                    i = 0;
                }

                var offset = offsets[i];
                var newPos = pos + normalVector * Math.Min(offset, totalLength);
                var newSegment = new Segment3(pos, newPos);

                if (i % 2 == 0)
                {
                    yield return newSegment;
                }

                pos = newSegment.PositiveEnd;
                // Subtracts the full offset rather than the clipped length, so in the 600 example
                // the value ends at -110 and the loop stops.
                totalLength = totalLength - offset;
                i++;
            }
        }

        private void Detach(GridPlane gridPlane)
        {
            // ToList runs the query now, before the loop below deletes the entries it reads; lines
            // that are not attached contribute nothing.
            markupsHandler.RemoveMarkups(
                gridMarkups
                    .Where(kvp => gridPlane.GridLines.Contains(kvp.Key))
                    .SelectMany(kvp => kvp.Value)
                    .ToList());

            // Dictionary.Remove on an absent key returns false and does not throw.
            foreach (GridLine line in gridPlane.GridLines)
            {
                gridLineState.Remove(line);
                gridMarkups.Remove(line);
            }
        }

        private MarkupEntityType GetMarkupType(GridPlane grid)
        {
            MarkupEntityType entityType;
            // Built once per distinct presentation; key matching uses the default equality
            // comparer for GridPlanePresentation.
            if (!gridPresentations.TryGetValue(grid.Presentation, out entityType))
            {
                GridPlanePresentation presentation = grid.Presentation;
                // Text is black in every state; only line color and width differ between normal,
                // highlighted and selected.
                var markupTextPresentation =
                    new MarkupEntityTextMaterial(
                        System.Drawing.Color.Black,
                        System.Drawing.Color.Black,
                        presentation.FontSize,
                        presentation.FontName);
                var normalMaterial = new MarkupEntityMaterial(
                        presentation.NormalLineColor,
                        ConvertWidth(presentation.NormalLineWidth));
                // Each state passes the same material in both material slots.
                var normal = new MarkupEntityPresentation(
                    null,
                    normalMaterial,
                    normalMaterial,
                    markupTextPresentation);
                var highlightedMaterial = new MarkupEntityMaterial(
                        presentation.HighlightedLineColor,
                        ConvertWidth(presentation.HighlightedLineWidth));
                var highlighted = new MarkupEntityPresentation(
                    null,
                    highlightedMaterial,
                    highlightedMaterial,
                    markupTextPresentation);
                var selectedMaterial = new MarkupEntityMaterial(
                        presentation.SelectedLineColor,
                        ConvertWidth(presentation.SelectedLineWidth));
                var selected = new MarkupEntityPresentation(
                    null,
                    selectedMaterial,
                    selectedMaterial,
                    markupTextPresentation);

                entityType = new MarkupEntityType(normal, highlighted, selected);
                gridPresentations.Add(presentation, entityType);
            }
            return entityType;
        }

        private MarkupEntityLineWidth ConvertWidth(int width)
        {
            // Only widths 1, 2, 4 and 8 are accepted. For example, a width of 3 throws an
            // ArgumentException, which GetMarkupType lets propagate out of Attach.
            switch (width)
            {
                case 1:
                    return MarkupEntityLineWidth.ThinOne;
                case 2:
                    return MarkupEntityLineWidth.ThinTwo;
                case 4:
                    return MarkupEntityLineWidth.Thick500Percent;
                case 8:
                    return MarkupEntityLineWidth.Thick1000Percent;
                default:
                    throw new ArgumentException("Width of " + width + "not allowed");
            }
        }
    }
}
