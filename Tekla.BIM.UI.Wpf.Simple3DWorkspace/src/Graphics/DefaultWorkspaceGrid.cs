/*
 * Provides inert implementations of IGrid and IWorkspaceGrids: every query returns an empty,
 * false, null or default value, and every command or setter discards its input. Each class exposes
 * a shared Instance, so code holding one can call any member without null checks. The two classes
 * share no state, and the collection never hands out a DefaultWorkspaceGrid, because its
 * enumeration and lookups yield nothing.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using Tekla.BIM.Quantities;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.Data;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal sealed class DefaultWorkspaceGrid : IGrid
    {
        /// <summary>
        /// This is the only instance: the private constructor below stops other code from creating
        /// more, so comparing a reference against Instance identifies it.
        /// </summary>
        public static readonly DefaultWorkspaceGrid Instance = new DefaultWorkspaceGrid();
        private DefaultWorkspaceGrid() { }

        /// <summary>
        /// Ignores its argument, including null, so HighlightedLines stays empty whatever is
        /// passed.
        /// </summary>
        public void ReplaceHighlightedLines(IEnumerable<GridLine> lines = null) { }

        public string ElevationName { get { return string.Empty; } }

        public string ProductName { get { return string.Empty; } }

        public string Tags { get { return string.Empty; } }

        /// <summary>
        /// GridPlane and ReferenceFile are null rather than empty objects, so callers that read
        /// them still need a null check.
        /// </summary>
        public GridPlane GridPlane => null;

        public ReferenceFile ReferenceFile => null;

        public string ModelFileName => string.Empty;

        /// <summary>
        /// Transform and BoundingBox return the default value of their types, not an identity
        /// transform or a built empty box.
        /// </summary>
        public AffineTransform3 Transform => default(AffineTransform3);

        public bool IsVisible => false;

        public bool IsHighlighted => false;

        public bool IsSelected => false;

        public bool IsAvailable { get { return false; } }

        public Length Elevation => new Length(0);

        public AxisAlignedBox3 BoundingBox => default(AxisAlignedBox3);

        public UnitVector3 Normal => new UnitVector3(0, 0, 0);

        /// <summary>
        /// The setter discards the value, so the getter returns the zero vector even right after an
        /// assignment.
        /// </summary>
        public Vector3 LastPopupOpenPosition { get => new Vector3(0, 0, 0); set { } }

        /// <summary>
        /// The setter is ignored in the same way, so reading back always gives an empty sequence.
        /// </summary>
        public IEnumerable<GridLine> HighlightedLines { get { return Enumerable.Empty<GridLine>(); } set { } }

        public ReferenceObjectGuid Guid { get { return default(ReferenceObjectGuid); } }
    }

    /// <summary>
    /// Grid collection that holds nothing: adds, updates and visual-state commands are ignored, so
    /// Count stays 0 and every enumeration is empty.
    /// </summary>
    internal sealed class DefaultWorkspaceGrids : IWorkspaceGrids
    {
        /// <summary>
        /// Shared instance; unlike DefaultWorkspaceGrid this class has no private constructor, so
        /// further instances can be created, and they all behave the same.
        /// </summary>
        public static readonly DefaultWorkspaceGrids Instance = new DefaultWorkspaceGrids();
        public void Clear() { }

        public void Add(ReferenceFile referenceFile, AffineTransform3 transform, string modelFileName) { }

        public void Update(ReferenceFile referenceFile, AffineTransform3 transform) { }

        public void SetHidden(IGrid grid = null) { }

        public void SetVisible(IGrid grid = null) { }

        public void Remove(IGrid grid) { }

        public void SetAvailable(ReferenceFile referenceFile, bool isAvailable) { }

        /// <summary>
        /// Returns false for any grid, including DefaultWorkspaceGrid.Instance, because nothing is
        /// ever stored.
        /// </summary>
        public bool Contains(IGrid grid) { return false; }

        public IEnumerable<IGrid> GetAssociatedGrids(ReferenceFile referenceFile) { return Enumerable.Empty<IGrid>(); }


        /// <summary>
        /// The iterator ends at once; the non-generic GetEnumerator below forwards here, so both
        /// forms of enumeration see an empty sequence.
        /// </summary>
        public IEnumerator<IGrid> GetEnumerator()
        {
            yield break;
        }

        System.Collections.IEnumerator System.Collections.IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        public void Hide(IEnumerable<IGrid> objects)
        {
        }

        public void Unhide(IEnumerable<IGrid> objects)
        {
        }

        public void ToggleHidden(IEnumerable<IGrid> objects)
        {
        }

        public void ReplaceHidden(IEnumerable<IGrid> objects)
        {
        }

        public void Select(IEnumerable<IGrid> objects)
        {
        }

        public void Unselect(IEnumerable<IGrid> objects)
        {
        }

        public void ToggleSelected(IEnumerable<IGrid> objects)
        {
        }

        public void ReplaceSelected(IEnumerable<IGrid> objects)
        {
        }

        public void Highlight(IEnumerable<IGrid> objects)
        {
        }

        public void Unhighlight(IEnumerable<IGrid> objects)
        {
        }

        public void ToggleHighlighted(IEnumerable<IGrid> objects)
        {
        }

        public void ReplaceHighlighted(IEnumerable<IGrid> objects)
        {
        }

        public void SetState(VisualState state, IEnumerable<IGrid> objects)
        {
        }

        /// <summary>
        /// No grid has a state here: the out value is always Hidden and the return is always false,
        /// matching a lookup that found nothing.
        /// </summary>
        public bool GetState(IGrid @object, out VisualState state)
        {
            state = VisualState.Hidden;
            return false;
        }

        /// <summary>
        /// Yields no pairs for any input, and the argument is never enumerated.
        /// </summary>
        public IEnumerable<KeyValuePair<IGrid, VisualState>> GetState(IEnumerable<IGrid> objects)
        {
            yield break;
        }

        /// <summary>
        /// The predicate is never called.
        /// </summary>
        public IEnumerable<IGrid> WhereState(Func<VisualState, bool> predicate)
        {
            yield break;
        }

        public IEnumerable<IGrid> Hidden { get { yield break; } }

        public IEnumerable<IGrid> Visible { get { yield break; } }

        public IEnumerable<IGrid> Selected { get { yield break; } }

        public IEnumerable<IGrid> Unselected { get { yield break; } }

        public IEnumerable<IGrid> Highlighted { get { yield break; } }

        public IEnumerable<IGrid> Unhighlighted { get { yield break; } }

        public int Count { get { return 0; } }
    }
}
