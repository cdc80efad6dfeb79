/*
 * Implements IWorkspaceObjects as a set of reference objects that is always empty, reached through
 * one shared Instance. Add, Update, Remove, SetColor and the visual-state calls return without
 * using their arguments, so nothing is ever stored. Queries answer as if no object were known: the
 * Try-style getters return false with default out values, sequences are empty iterators, Count is
 * zero, and IsDefaultColor returns false for any color.
 */
namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    using System;
    using System.Collections;
    using System.Collections.Generic;
    using System.Drawing;
    using Tekla.Common.Geometry;
    using Tekla.ModelSharingFoundation.Data;

    /// <summary>
    /// Placeholder class for non-existing <see cref="IWorkspaceObjects"/>.
    /// </summary>
    internal sealed class DefaultWorkspaceObjects : IWorkspaceObjects
    {
        /// <summary>
        /// Gets the default instance.
        /// </summary>
        public static readonly DefaultWorkspaceObjects Instance = new DefaultWorkspaceObjects();

        /// <summary>
        /// Private, so Instance, created by the field initializer above, is the only object of this
        /// type.
        /// </summary>
        private DefaultWorkspaceObjects()
        {
        }

        /// <inheritdoc/>
        public void Clear()
        {
        }

        /// <inheritdoc/>
        public void Add(ReferenceFile referenceFile, AffineTransform3 transform)
        {
        }

        /// <inheritdoc/>
        public void Remove(ReferenceFile referenceFile)
        {
        }

        /// <inheritdoc/>
        public void Update(ReferenceFile referenceFile, AffineTransform3 transform)
        {
        }

        /// <inheritdoc/>
        public bool Contains(ReferenceObject referenceObject)
        {
            // False for every object, since Add never records a reference file.
            return false;
        }

        /// <inheritdoc/>
        public bool GetBoundingBox(ReferenceObject referenceObject, out AxisAlignedBox3 boundingBox)
        {
            // The out value is the default box; only the false result tells the caller no bounds
            // exist.
            boundingBox = default(AxisAlignedBox3);
            return false;
        }

        /// <inheritdoc/>
        public bool GetColor(ReferenceObject referenceObject, out Color color)
        {
            // default(Color) is the same value as Color.Empty; callers must check the false result
            // rather than that color.
            color = default(Color);
            return false;
        }

        /// <inheritdoc/>
        public IEnumerable<KeyValuePair<ReferenceObject, Color>> GetColor(IEnumerable<ReferenceObject> items)
        {
            // Yields no pairs, and the items sequence is never enumerated, so a lazy sequence
            // passed in is not evaluated.
            yield break;
        }

        /// <inheritdoc/>
        public void SetColor(Color color, IEnumerable<ReferenceObject> items, bool colorChanged)
        {
        }

        /// <inheritdoc/>
        public void SetColor(IEnumerable<KeyValuePair<ReferenceObject, Color>> referenceObjectsAndColors)
        {
        }

        /// <inheritdoc/>
        public IEnumerator<ReferenceObject> GetEnumerator()
        {
            // The iterator ends at once, so a foreach runs zero times, matching Count of 0.
            yield break;
        }

        /// <inheritdoc/>
        IEnumerator IEnumerable.GetEnumerator()
        {
            // Routes the non-generic enumerator to the generic one so both views are empty.
            return this.GetEnumerator();
        }

        /// <inheritdoc/>
        public void Hide(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void Unhide(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleHidden(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceHidden(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void Select(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void Unselect(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleSelected(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceSelected(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void Highlight(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void Unhighlight(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ToggleHighlighted(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void ReplaceHighlighted(IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public void SetState(VisualState state, IEnumerable<ReferenceObject> objects)
        {
        }

        /// <inheritdoc/>
        public bool GetState(ReferenceObject item, out VisualState state)
        {
            // Hidden is only the value the out parameter must carry; the false result means no
            // state is known.
            state = VisualState.Hidden;
            return false;
        }

        /// <inheritdoc/>
        public IEnumerable<KeyValuePair<ReferenceObject, VisualState>> GetState(IEnumerable<ReferenceObject> objects)
        {
            // No pairs are produced, whatever objects contains.
            yield break;
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> WhereState(Func<VisualState, bool> predicate)
        {
            // The predicate is never invoked, because no object exists to test.
            yield break;
        }

        /// <inheritdoc/>
        public bool IsDefaultColor(ReferenceObject referenceObject, Color color)
        {
            // False for every color, including Color.Empty, the value GetDefaultColor returns, so
            // the two methods do not agree with each other.
            return false;
        }

        /// <inheritdoc/>
        public Color GetDefaultColor(ReferenceObject referenceObject)
        {
            // Color.Empty for any object, since no object has a stored default.
            return Color.Empty;
        }

        /// <inheritdoc/>
        public int Count
        {
            get
            {
                // Fixed at zero; Add and Update store nothing.
                return 0;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Hidden
        {
            get
            {
                // Each state view is an empty iterator, whatever Hide, Select or Highlight
                // received before.
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Visible
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Selected
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Unselected
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Highlighted
        {
            get
            {
                yield break;
            }
        }

        /// <inheritdoc/>
        public IEnumerable<ReferenceObject> Unhighlighted
        {
            get
            {
                yield break;
            }
        }
    }
}
