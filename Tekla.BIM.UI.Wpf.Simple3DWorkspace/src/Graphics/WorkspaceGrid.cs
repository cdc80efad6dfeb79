/*
 * Builds a selectable grid for a 3D workspace view from the reference-model attribute entries of
 * one grid object. The constructor collects the grid axes and derives tags, a regular or irregular
 * classification, the plane normal and an elevation label. It also builds transformed line
 * segments through UpdateTransform. AttachToView turns those segments into a GridPlane on a view,
 * and SetStyle and ModifyState then push per-line states to that view only while a plane is
 * attached. The axis list is filled only in the constructor, while the line dictionary is rebuilt
 * whenever the transform changes or the grid is attached.
 */
#region

using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Drawing;
using System.Globalization;
using System.Linq;
using System.Text.RegularExpressions;
using Tekla.BIM.Quantities;
using Tekla.BIM.Toolkit;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;
using Color = System.Drawing.Color;
using FontStyle = System.Drawing.FontStyle;
using Vector3 = Tekla.Common.Geometry.Vector3;

#endregion

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal class WorkspaceGrid : IGrid, INotifyPropertyChanged
    {
        /// <summary>
        /// Tolerance passed to Near when deciding whether two axis directions count as the same
        /// direction during regularity detection.
        /// </summary>
        private const int AllowedError = 1000000;

        private readonly View view;
        private readonly WorkspacePresentationStyle presentationStyle;
        private GridPlane gridPlane;

        private readonly ReferenceFile referenceFile;
        private AffineTransform3 transform = Matrix4.Identity.AsAffineTransform3();

        /// <summary>
        /// Raw axes from the attribute entries, in entry order; UpdateTransform rebuilds gridLines
        /// from them.
        /// </summary>
        private readonly List<Ifc2X3GridAxis> gridAxises = new List<Ifc2X3GridAxis>();
        /// <summary>
        /// Each transformed segment mapped to its current line state. UpdateTransform rebuilds it
        /// with every state reset to Normal, and SetStyle replaces it wholesale.
        /// </summary>
        private Dictionary<GridLineSegment, GridLineState> gridLines = new Dictionary<GridLineSegment, GridLineState>(); 

        public WorkspaceGrid(View view,
                             ReferenceFile referenceFile,
                             IEnumerable<ReferenceObjectAttributeEntry> attributes,
                             ReferenceObjectGuid gridIdentifier,
                             WorkspacePresentationStyle presentationStyle, 
                             string modelFileName,
                             IEnumerable<string> irregularGridLabels,
                             AffineTransform3? transform = null)
        {
            if (view == null)
                throw new ArgumentNullException("view");
            // Both referenceFile and attributes are required; either being null throws with the
            // same parameter name.
            if (referenceFile == null || attributes == null)
                throw new ArgumentNullException("referenceFile");

            this.view = view;
            IsRegular = false;
            this.referenceFile = referenceFile;
            Guid = gridIdentifier;
            this.presentationStyle = presentationStyle;
            ModelFileName = modelFileName;

            // Seeds for the min/max searches over the tags. Number tags are compared by value,
            // letter tags ordinally. If no tag of a kind is found, its seeds stay in NumberLetterFound.
            var firstGridNumberFound = "999";
            var lastGridNumberFound = "0";
            var firstGridLetterFound = "ZZZ";
            var lastGridLetterFound = "A";

            var hasGridNumber = false;
            var hasGridLetter = false;

            IsAvailable = true;
            // Only entries whose reference object matches gridIdentifier belong to this grid; one
            // entry may be an axis, a product or neither.
            foreach (var gridLine in attributes.Where(g => g.ReferenceObject.ReferenceObjectGuid == gridIdentifier))
            {
                var axis = gridLine.AttributeValue as Ifc2X3GridAxis;
                var product = gridLine.AttributeValue as Ifc2X3Product;
                if (axis != null)
                {
                    gridAxises.Add(axis);

                    // Tags made only of digits with an optional comma or dot fraction, such as "3"
                    // or "2,5", count as numbers. The pattern also accepts an empty tag, which
                    // ParseGridNumber then reads as 0.
                    var numberMatch = Regex.Match(axis.AxisTag, "^([0-9]*)([,\\.][0-9]+)?$");
                    var letterMatch = Regex.Match(axis.AxisTag, "^[a-zA-Z]+$");

                    if (numberMatch.Success)
                    {
                        // For the first number tag the seeds are ignored. After that, values are
                        // compared numerically, so "10" beats "9" even though it sorts lower as
                        // text.
                        firstGridNumberFound = !hasGridNumber || ParseGridNumber(numberMatch.Value) < ParseGridNumber(firstGridNumberFound) ? numberMatch.Value : firstGridNumberFound;
                        lastGridNumberFound = !hasGridNumber || ParseGridNumber(numberMatch.Value) > ParseGridNumber(lastGridNumberFound) ? numberMatch.Value : lastGridNumberFound;
                        hasGridNumber = true;
                    }
                    else if (letterMatch.Success)
                    {
                        // Letter tags are compared case-insensitively through ToUpper, but the tag
                        // keeps its original case when stored.
                        firstGridLetterFound = string.CompareOrdinal(firstGridLetterFound.ToUpper(), letterMatch.Value.ToUpper()) > 0 ? letterMatch.Value : firstGridLetterFound;
                        lastGridLetterFound = string.CompareOrdinal(lastGridLetterFound.ToUpper(), letterMatch.Value.ToUpper()) < 0 ? letterMatch.Value : lastGridLetterFound;
                        hasGridLetter = true;
                        
                    }
                }
                // Set from product entries only, so the last product decides the name; it is
                // empty when there is no product entry.
                ProductName = product != null ? product.Name : ProductName ?? string.Empty;
            }
            // Concatenates the four extremes as a fingerprint of this grid. For tags 1, 2.5, A and
            // C it gives "12.5AC".
            NumberLetterFound = string.Format("{0}{1}{2}{3}", firstGridNumberFound, lastGridNumberFound, firstGridLetterFound, lastGridLetterFound);

            if (gridAxises.Count > 1)
            {
                // Distinct removes only exactly equal directions. The loop below then merges
                // directions that are near-equal component by component.
                var distinctDirections = gridAxises.Select(g => g.AxisGeometry).OfType<Segment3>().Select(s => s.Direction).Distinct().ToList();

                var segmentDirections = new List<UnitVector3> { distinctDirections.First() };
                var linearDirectionCounter = 1;
                // The first direction is already in segmentDirections, so it matches itself and is
                // not counted twice.
                foreach (var direction in distinctDirections)
                {
                    if (!segmentDirections.ToList().Any(d => d.X.Near(direction.X, AllowedError) && d.Y.Near(direction.Y, AllowedError) && d.Z.Near(direction.Z, AllowedError)))
                    {
                        linearDirectionCounter++;
                        segmentDirections.Add(direction);
                    }
                }

                // A grid is regular only with both number and letter tags and exactly two
                // direction groups, i.e. two families of parallel lines.
                if (hasGridNumber && hasGridLetter && linearDirectionCounter == 2)
                {
                    IsRegular = true;
                }
            }
            // Builds gridLines with the current field value, which is still identity here. A
            // transform argument is applied only at the end of the constructor, so the normal and
            // elevation below come from the untransformed lines.
            UpdateTransform();
            
            if (gridLines.Count != 0)
            {
                if (IsRegular)
                {
                    // Regular grids are labelled first letter, first number, "-", last letter,
                    // last number. Tags 1, 2.5, A and C give "A1-C2.5".
                    Tags = string.Format("{0}{1}{2}{3}{4}", hasGridLetter ? firstGridLetterFound : string.Empty,
                                                            hasGridNumber ? firstGridNumberFound.ToString(CultureInfo.InvariantCulture) : string.Empty,
                                                            hasGridNumber && hasGridLetter ? "-" : string.Empty,
                                                            hasGridLetter ? lastGridLetterFound : string.Empty,
                                                            hasGridNumber ? lastGridNumberFound.ToString(CultureInfo.InvariantCulture) : string.Empty);
                }
                else
                {
                    // Irregular grids are numbered after the labels already known. With two
                    // existing labels, this grid becomes "Grid 3", or "Grid 2" if its fingerprint
                    // is already among them.
                    var irregularGridCounter = irregularGridLabels.Count();
                    if (!irregularGridLabels.Contains(NumberLetterFound))
                        irregularGridCounter++;
                    Tags = string.Format("{0} {1}", "Grid", irregularGridCounter);
                }

                var firstSegment = gridLines.Keys.First();
                var segmentVector = firstSegment.Segment.PositiveEnd - firstSegment.Segment.NegativeEnd;
                Vector3? otherSegmentVector = null;
                // Looks for the first segment not parallel to the first one; only an exactly zero
                // cross-product length counts as parallel.
                foreach (var segment in gridLines.Keys.Skip(1))
                {
                    var candidateVector = segment.Segment.PositiveEnd - segment.Segment.NegativeEnd;
                    var cross = candidateVector.Cross(segmentVector);
                    if (!cross.Length.Equals(0))
                    {
                        otherSegmentVector = candidateVector;
                        break;
                    }
                }

                // When every segment is parallel, Normal, Elevation and ElevationName keep their
                // defaults.
                if (otherSegmentVector.HasValue)
                {
                    Normal = otherSegmentVector.Value.Cross(segmentVector).GetNormalized();

                    // A normal close to the Z axis means a horizontal plane, so the Z of the first
                    // segment's start is the elevation. 3000 mm gives "XY +3000" and -500 mm gives
                    // "XY -500".
                    if (Normal.X.Near(0, 10) && Normal.Y.Near(0, 10))
                    {
                        Elevation = new Length(firstSegment.Segment.NegativeEnd.Z);
                        ElevationName = string.Format("XY {0}{1}", Elevation.Millimeters < 0 ? "-" : "+", Math.Abs(Elevation.Millimeters));
                    }
                    else if (Normal.Y.Near(0, 10) && Normal.Z.Near(0, 10))
                    {
                        Elevation = new Length(firstSegment.Segment.NegativeEnd.X);
                        ElevationName = string.Format("YZ {0}{1}", Elevation.Millimeters < 0 ? "-" : "+", Math.Abs(Elevation.Millimeters));
                    }
                    else if (Normal.X.Near(0, 10) && Normal.Z.Near(0, 10))
                    {
                        Elevation = new Length(firstSegment.Segment.NegativeEnd.Y);
                        ElevationName = string.Format("XZ {0}{1}", Elevation.Millimeters < 0 ? "-" : "+", Math.Abs(Elevation.Millimeters));
                    }
                    else
                    {
                        // For a tilted plane, the elevation is the length of the point where the
                        // ray from the origin along Normal comes closest to the first segment.
                        // Millimeters are printed without Abs here.
                        var ray = new Ray3(Vector3.Zero, Normal);
                        Elevation = new Length(DistanceRay3.ClosestPointTo(ray, firstSegment.Segment).Length);
                        ElevationName = string.Format("- {0}{1}", Elevation.Millimeters < 0 ? "-" : "+", Elevation.Millimeters);
                    }
                }
            }

            // This is the nullable constructor argument, not the field. Assigning through the
            // property rebuilds gridLines with the given transform.
            if (transform.HasValue)
                Transform = transform.Value;

            HighlightedLines = new GridLine[0];
        }

        /// <summary>
        /// Uses the view passed in, while SetStyle talks to the view given to the constructor. A
        /// grid without axes is never attached, so gridPlane stays null.
        /// </summary>
        public void AttachToView(View view)
        {
            if (view != null)
            {
                if (gridAxises.Count > 0)
                {
                    var gridPlanePresentation = new GridPlanePresentation(
                        "Arial", 16,
                        Color.Black, Color.Transparent,
                        1, Color.Black,
                        2, Color.Yellow,
                        2, Color.Fuchsia,
                        false);

                    // Rebuilds the segments so the plane gets the current transform, which also
                    // resets every line state to Normal.
                    UpdateTransform();

                    gridPlane = new GridPlane(gridLines.Keys, gridPlanePresentation);

                    view.AttachGridPlane(gridPlane);
                }
            }
        }

        public void DetachFromView(View view)
        {
            // After detaching, gridPlane is null, so SetStyle does nothing until the grid is
            // attached again.
            if (view != null && gridPlane != null)
            {
                view.DetachGridPlane(gridPlane);
                gridPlane = null;
            }
        }

        public void ReplaceHighlightedLines(IEnumerable<GridLine> lines = null)
        {
            // Null clears the highlight to an empty sequence, so HighlightedLines is never null
            // after construction.
            HighlightedLines = lines ?? Enumerable.Empty<GridLine>();
        }

        #region Grid Type

        public string ProductName { get; private set; }

        public string ElevationName { get; private set; }

        public string Tags { get; private set; }

        #endregion

        #region Visual State

        public VisualState State { get; set; }

        public void SetState(VisualState state)
        {
            State = state;
        }

        public UnitVector3 Normal { get; private set; }

        public Vector3 LastPopupOpenPosition { get; set; }

        #endregion

        public bool IsAvailable { get; set; }

        public Length Elevation { get; private set; }

        public ReferenceObjectGuid Guid { get; private set; }

        public string ModelFileName { get; private set; }

        public GridPlane GridPlane
        {
            get { return gridPlane; }
        }

        public ReferenceFile ReferenceFile
        {
            get { return referenceFile; }
        }

        public AffineTransform3 Transform
        {
            get { return transform; }
            set
            {
                transform = value;
                UpdateTransform();
            }
        }

        #region Visual States

        /// <summary>
        /// This does not change State; it applies the style of the given state.
        /// </summary>
        public void ModifyState(VisualState state)
        {
            // Hidden and Visible share the normal style. Only the non-highlighting states clear
            // HighlightedLines; the highlighted states keep the current highlight list.
            switch (state)
            {
                case VisualState.Hidden:
                    ReplaceHighlightedLines(null);
                    SetStyle(presentationStyle.NormalGrids);
                    break;

                case VisualState.Visible:
                    ReplaceHighlightedLines(null);
                    SetStyle(presentationStyle.NormalGrids);
                    break;

                case VisualState.Selected:
                case VisualState.VisibleSelected:
                    ReplaceHighlightedLines(null);
                    SetStyle(presentationStyle.SelectedGrids);
                    break;

                case VisualState.Highlighted:
                case VisualState.VisibleHighlighted:
                    SetStyle(presentationStyle.HighlightedGrids);
                    break;

                case VisualState.HighlightedSelected:
                case VisualState.VisibleHighlightedSelected:
                    SetStyle(presentationStyle.HighlightedSelectedGrids);
                    break;
            }
            // State is unchanged, but bindings are told to re-read the three derived flags.
            PropertyChanged.Raise(this, nameof(IsVisible));
            PropertyChanged.Raise(this, nameof(IsHighlighted));
            PropertyChanged.Raise(this, nameof(IsSelected));
        }

        public bool IsVisible
        {
            // State is tested with HasFlag, so any value containing the Visible bits counts. All
            // three flags are false while IsAvailable is false.
            get { return IsAvailable && State.HasFlag(VisualState.Visible); }
        }

        public bool IsHighlighted
        {
            get { return IsAvailable && State.HasFlag(VisualState.Highlighted); }
        }

        public bool IsSelected
        {
            get { return IsAvailable && State.HasFlag(VisualState.Selected); }
        }

        #region Setting Style

        /// <summary>
        /// Does nothing unless a plane is attached; the style applies to all lines at once.
        /// </summary>
        public void SetStyle(GridLineState state)
        {
            if (gridPlane != null)
            {
                // Every line takes the given state.
                gridLines = gridLines.ToDictionary(g => g.Key, g => state);

                // The view receives a separate dictionary keyed by the base GridLine type.
                view.SetGridPlaneStates(gridPlane, gridLines.ToDictionary(g => (GridLine)g.Key, g => g.Value));
            }
        }

        #endregion

        #endregion

        /// <summary>
        /// Called by the constructor, the Transform setter and AttachToView. Each axis geometry is
        /// cast to Segment3 and mapped through the transform matrix.
        /// </summary>
        private void UpdateTransform()
        {
            gridLines.Clear();
            var t = Transform.AsMatrix4();


            foreach (var gridAxis in gridAxises)
            {
                var newGridLine = ((Segment3)gridAxis.AxisGeometry).Transform(t);

                // The same mark, labelled with the axis tag, is used for both ends of the line.
                var mark = new GridLineMark()
                {
                    Label = gridAxis.AxisTag,
                    OffsetX = 0,
                    OffsetY = 0,
                    IsAdjusted = true
                };
                gridLines.Add(new GridLineSegment(newGridLine, mark, mark), GridLineState.Normal);
            }
        }

        /// <summary>
        /// A comma is accepted as the decimal separator, so "2,5" and "2.5" both give 2.5. Text
        /// that fails to parse yields 0.
        /// </summary>
        private static double ParseGridNumber(string tag)
        {
            double value;
            double.TryParse(tag.Replace(',', '.'), NumberStyles.Float, CultureInfo.InvariantCulture, out value);
            return value;
        }

        public bool IsRegular { get; set; }

        #region Model Name and Number Found

        public string NumberLetterFound { get; set; }

        #endregion

        /// <summary>
        /// Computed from the current transformed segments, so it follows the latest Transform.
        /// </summary>
        public AxisAlignedBox3 BoundingBox
        {
            get
            {
                var lines = gridLines.Keys.Select(s => s.Segment);
                return lines.CalculateBoundingBox();
            }
        }

        public IEnumerable<GridLine> HighlightedLines { get; private set; }

        #region Interface.

        /// <summary>
        ///     INotifyPropertyChanged satisfy interface.
        /// </summary>
        public event PropertyChangedEventHandler PropertyChanged;

        #endregion
    }
}
