using System;
using System.Collections;
using System.Collections.Generic;
using System.ComponentModel.Composition;
using System.Linq;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace;
using Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics;
using Tekla.Common.Geometry;
using Tekla.ModelSharingFoundation.GeometricModel;
using Tekla.ModelSharingFoundation.Data;
using Tekla.Reviewer.Primitives;

namespace Tekla.Reviewer.ViewModel
{
    /// <summary>
    /// Markers of primitives in the 3D view.
    /// </summary>
    public interface IPrimitiveIndicators<T> : IEnumerable<T>
    {
        bool IsEnabled { get; set; }

        IMarkup this[T primitive] { get; }

        bool HasIndicator(T primitive);

        bool IsHidden(T primitive);

        bool IsSelected(T primitive);

        bool IsHighlighted(T primitive);

        void Hide(IEnumerable<T> primitives);

        void Unhide(IEnumerable<T> primitives);

        IEnumerable<T> GetPrimitives(IEnumerable<IMarkup> markups);

        void UpdateIndicators(IEnumerable<T> primitives);

        event EventHandler Changed;

        event EventHandler HiddenCollectionChanged;
    }

    /// <summary>
    /// One marker per primitive, at the centre of the objects it is linked to moved by an offset;
    /// a primitive linked to no shown object has none.
    /// </summary>
    public abstract class PrimitiveIndicators<T> : IPrimitiveIndicators<T>, IPartImportsSatisfiedNotification where T : Primitive
    {
        private readonly Dictionary<T, IMarkup> _markups = new Dictionary<T, IMarkup>();
        private readonly HashSet<T> _hidden = new HashSet<T>();
        private bool _isEnabled;

        [Import(typeof(IProjectData))]
        public IProjectData ProjectData { protected get; set; }

        [Import(typeof(IWorkspace))]
        public IWorkspace Workspace { protected get; set; }

        public event EventHandler Changed;

        public event EventHandler HiddenCollectionChanged;

        public virtual void OnImportsSatisfied()
        {
            Workspace.Changed += (s, e) =>
            {
                if (e is VisualStateChangedEventArgs<IMarkup>)
                    Changed.Raise(this, e);
            };
        }

        public bool IsEnabled
        {
            get { return _isEnabled; }
            set
            {
                if (_isEnabled == value)
                    return;
                _isEnabled = value;
                UpdateIndicators(GetAllPrimitives());
            }
        }

        public IMarkup this[T primitive]
        {
            get { IMarkup markup; return primitive != null && _markups.TryGetValue(primitive, out markup) ? markup : null; }
        }

        public bool HasIndicator(T primitive)
        {
            return this[primitive] != null;
        }

        public bool IsHidden(T primitive)
        {
            return _hidden.Contains(primitive);
        }

        public bool IsSelected(T primitive)
        {
            return HasIndicator(primitive) && Workspace.Markups.Selected.Contains(this[primitive]);
        }

        public bool IsHighlighted(T primitive)
        {
            return HasIndicator(primitive) && Workspace.Markups.Highlighted.Contains(this[primitive]);
        }

        public void Hide(IEnumerable<T> primitives)
        {
            SetHidden(primitives.ToArray(), true);
        }

        public void Unhide(IEnumerable<T> primitives)
        {
            SetHidden(primitives.ToArray(), false);
        }

        public IEnumerable<T> GetPrimitives(IEnumerable<IMarkup> markups)
        {
            return markups.Select(markup => markup.DataObject).OfType<T>().Where(primitive => _markups.ContainsKey(primitive)).ToArray();
        }

        /// <summary>
        /// Draws the markers of the primitives again (or removes them when switched off or no
        /// longer in the project).
        /// </summary>
        public void UpdateIndicators(IEnumerable<T> primitives)
        {
            var all = new HashSet<T>(GetAllPrimitives());
            foreach (var primitive in primitives.Concat(_markups.Keys.Where(p => !all.Contains(p))).Distinct().ToArray())
            {
                IMarkup old;
                if (_markups.TryGetValue(primitive, out old))
                {
                    Workspace.Markups.Remove(old);
                    _markups.Remove(primitive);
                }

                if (!_isEnabled || !all.Contains(primitive) || !IsShown(primitive))
                    continue;

                var position = GetPosition(primitive);
                if (!position.HasValue)
                    continue;

                var markup = Workspace.Markups.Add(GetMarkupEntityType(primitive), new MarkupEntityMultiMaterial(new PositionVector(position.Value + GetPositionOffset())), _hidden.Contains(primitive) ? VisualState.Hidden : VisualState.Visible);
                markup.DataObject = primitive;
                _markups[primitive] = markup;
            }

            Changed.Raise(this, EventArgs.Empty);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return _markups.Keys.ToList().GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Whether the primitive gets a marker while the markers are on.
        /// </summary>
        protected virtual bool IsShown(T primitive)
        {
            return true;
        }

        /// <summary>
        /// Where the marker goes: the centre of the linked objects; null when none is in the view.
        /// </summary>
        protected virtual Vector3? GetPosition(T primitive)
        {
            var boxes = GetAssociatedReferenceObjects(primitive).Select(GetBoundingBox).Where(box => box.HasValue).Select(box => box.Value).ToArray();
            return boxes.Length == 0 ? (Vector3?)null : boxes.Aggregate((a, b) => a.CreateMergedWith(b)).Center;
        }

        protected virtual MarkupEntityType GetMarkupEntityType(T primitive)
        {
            return GetMarkupEntityType();
        }

        protected abstract IEnumerable<T> GetAllPrimitives();

        protected abstract IEnumerable<T> GetAssociatedPrimitives(ReferenceObject referenceObject);

        protected abstract IEnumerable<ReferenceObject> GetAssociatedReferenceObjects(T primitive);

        protected abstract MarkupEntityType GetMarkupEntityType();

        protected abstract Vector3 GetPositionOffset();

        private AxisAlignedBox3? GetBoundingBox(ReferenceObject referenceObject)
        {
            AxisAlignedBox3 box;
            return Workspace.Objects.GetBoundingBox(referenceObject, out box) ? box : (AxisAlignedBox3?)null;
        }

        private void SetHidden(T[] primitives, bool hidden)
        {
            foreach (var primitive in primitives)
            {
                if (hidden) _hidden.Add(primitive); else _hidden.Remove(primitive);
            }

            var markups = primitives.Select(p => this[p]).Where(m => m != null).ToArray();
            if (hidden) Workspace.Markups.Hide(markups); else Workspace.Markups.Unhide(markups);
            HiddenCollectionChanged.Raise(this, EventArgs.Empty);
        }
    }
}
