/*
 * Supplies placeholder objects for a clip plane and a clip-plane collection, each exposed as one
 * shared Instance behind a private constructor. DefaultWorkspaceClipPlanes acts as a collection
 * that is always empty: Add hands back the shared DefaultWorkspaceClipPlane, every state-changing
 * call returns without touching its arguments, and every query reports nothing.
 * DefaultWorkspaceClipPlane keeps the base ClipPlane defaults, origin and X axis, because its
 * setters and CopyFrom discard their input.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using Tekla.Common.Geometry;

    /// <summary>
    /// Placeholder class for non-existing <see cref="IWorkspaceClipPlane"/>.
    /// </summary>
    internal sealed class DefaultWorkspaceClipPlane : ClipPlane
    {
        /// <summary>
        /// Private, so Instance is the only object of this type; the base field initializers leave
        /// location (0,0,0) and direction (1,0,0).
        /// </summary>
        private DefaultWorkspaceClipPlane()
        {
        }

        /// <summary>
        /// Keeps the base null check but copies nothing, so after CopyFrom(other) the plane still
        /// reports its defaults and Equals(other) holds only if other already had them.
        /// </summary>
        public override void CopyFrom(IClipPlane clipPlane)
        {
            if (clipPlane == null)
            {
                throw new ArgumentNullException("clipPlane");
            }
        }

        /// <summary>
        /// Reads pass through to the base field, which stays at the origin because neither the
        /// setter below nor CopyFrom ever changes it.
        /// </summary>
        public override Vector3 Location
        {
            get
            {
                return base.Location;
            }

            // Assignments are discarded, so setting Location on a plane returned by
            // DefaultWorkspaceClipPlanes.Add has no visible effect.
            set
            {
            }
        }

        public override UnitVector3 Direction
        {
            get
            {
                return base.Direction;
            }

            // Discards the assigned normal; Plane reads the same untouched fields, so it is always
            // the plane through the origin with normal (1,0,0).
            set
            {
            }
        }

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static readonly DefaultWorkspaceClipPlane Instance = new DefaultWorkspaceClipPlane();
    }

    /// <summary>
    /// Placeholder class for non-existing <see cref="IWorkspaceClipPlanes"/>.
    /// </summary>
    internal sealed class DefaultWorkspaceClipPlanes : IWorkspaceClipPlanes
    {
        private DefaultWorkspaceClipPlanes()
        {
        }

        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static readonly DefaultWorkspaceClipPlanes Instance = new DefaultWorkspaceClipPlanes();

        /// <inheritdoc/>
        public void Clear()
        {
        }

        /// <inheritdoc/>
        public IClipPlane Add(Vector3 location, UnitVector3 direction)
        {
            // Ignores both arguments: every call returns the same shared plane, at the origin
            // facing along X, whatever location and direction were passed.
            return DefaultWorkspaceClipPlane.Instance;
        }

        /// <inheritdoc/>
        public void Remove(IClipPlane clipPlane)
        {
        }

        /// <inheritdoc/>
        public bool Contains(IClipPlane clipPlane)
        {
            // False for every argument, including the plane Add just returned, so Add followed by
            // Contains does not round-trip.
            return false;
        }

        /// <inheritdoc/>
        public IEnumerator<IClipPlane> GetEnumerator()
        {
            // The iterator ends at once, so a foreach runs zero times, matching Count of 0.
            yield break;
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Routes the non-generic enumerator to the generic one so both views yield the same
            // empty sequence.
            return ((IEnumerable<IClipPlane>)this).GetEnumerator();
        }

        /// <inheritdoc/>
        public void Hide(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void Unhide(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleHidden(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceHidden(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void Select(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void Unselect(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleSelected(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceSelected(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void Highlight(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void Unhighlight(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleHighlighted(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceHighlighted(IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public void SetState(VisualState state, IEnumerable<IClipPlane> objects)
        {
        }

        /// <inheritdoc/>
        public bool GetState(IClipPlane item, out VisualState state)
        {
            // The out parameter has to be assigned; Hidden is just the value left there, and only
            // the false result tells the caller no state exists.
            state = VisualState.Hidden;
            return false;
        }

        /// <inheritdoc/>
        public IEnumerable<KeyValuePair<IClipPlane, VisualState>> GetState(IEnumerable<IClipPlane> objects)
        {
            // Yields no pairs, and the objects argument is never enumerated, so a lazy sequence
            // passed in is not evaluated.
            yield break;
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> WhereState(Func<VisualState, bool> predicate)
        {
            yield break;
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                // Fixed at zero; nothing passed to Add or the state methods is stored.
                return 0;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Hidden
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Visible
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Selected
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Unselected
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Highlighted
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<IClipPlane> Unhighlighted
        {
            get
            {
                yield break;
            }
        }
    }
}
