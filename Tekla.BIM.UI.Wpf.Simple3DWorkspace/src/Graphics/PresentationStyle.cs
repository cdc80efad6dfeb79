using System;
using Tekla.ModelSharingFoundation.Data;
using Tekla.ModelSharingFoundation.GeometricModel;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    /// <summary>
    /// Describes the presentation style of a graphics workspace.
    /// </summary>
    public class PresentationStyle : IPresentationStyle, IEquatable<IPresentationStyle>, ICloneable
    {
        /// <summary>
        /// The four normal states have no initializer, so they start as the zero value of their
        /// enums, which the property docs give as None.
        /// </summary>
        private ReferenceObjectState normalObjects;
        private MarkupEntityState normalMarkups;
        private DynamicClippingPlaneState normalClipPlanes;
        private GridLineState normalGrids;
        private ReferenceObjectState hiddenObjects = ReferenceObjectState.Hidden;
        private ReferenceObjectState selectedObjects = ReferenceObjectState.Selected;
        private ReferenceObjectState highlightedObjects = ReferenceObjectState.Highlighted;
        /// <summary>
        /// The combined object state is a flag union, so one item both highlighted and selected
        /// shows both looks by default.
        /// </summary>
        private ReferenceObjectState highlightedSelectedObjects = ReferenceObjectState.Highlighted | ReferenceObjectState.Selected;
        private MarkupEntityState selectedMarkups = MarkupEntityState.Selected;
        private MarkupEntityState highlightedMarkups = MarkupEntityState.Highlighted;
        /// <summary>
        /// Markups, clip planes and grids default their combined state to Highlighted alone, so
        /// only the highlight shows when they are both highlighted and selected, unlike reference
        /// objects.
        /// </summary>
        private MarkupEntityState highlightedSelectedMarkups = MarkupEntityState.Highlighted;
        private DynamicClippingPlaneState selectedClipPlanes = DynamicClippingPlaneState.Selected;
        private DynamicClippingPlaneState highlightedClipPlanes = DynamicClippingPlaneState.Highlighted;
        private DynamicClippingPlaneState highlightedSelectedClipPlanes = DynamicClippingPlaneState.Highlighted;
        private GridLineState selectedGrids = GridLineState.Selected;
        private GridLineState highlightedGrids = GridLineState.Highlighted;
        private GridLineState highlightedSelectedGrids = GridLineState.Highlighted;

        /// <summary>
        /// Creates new <see cref="PresentationStyle"/> instance.
        /// </summary>
        public PresentationStyle()
        {
        }

        /// <summary>
        /// Creates new <see cref="PresentationStyle"/> instance containing data of the specified <see cref="PresentationStyle"/> instance.
        /// </summary>
        /// <param name="presentationStyle">Presentation style to get data from.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="presentationStyle"/> is <b>null</b>.</exception>
        public PresentationStyle(IPresentationStyle presentationStyle)
        {
            // Rejects null before any field is written, so a failed construction never leaves a
            // half-copied style behind.
            if (presentationStyle == null)
                throw new ArgumentNullException("presentationStyle");

            // The state is read through the source's public properties, so a source that overrides
            // its getters gives the values it exposes rather than its stored fields.
            this.hiddenObjects = presentationStyle.HiddenObjects;
            this.normalObjects = presentationStyle.NormalObjects;
            this.selectedObjects = presentationStyle.SelectedObjects;
            this.highlightedObjects = presentationStyle.HighlightedObjects;
            this.highlightedSelectedObjects = presentationStyle.HighlightedSelectedObjects;

            // The copy covers all four item groups: objects, markups, clip planes and grids. A new
            // state property has to be added here, in CopyFrom, in Equals and in GetHashCode
            // together.
            this.normalMarkups = presentationStyle.NormalMarkups;
            this.selectedMarkups = presentationStyle.SelectedMarkups;
            this.highlightedMarkups = presentationStyle.HighlightedMarkups;
            this.highlightedSelectedMarkups = presentationStyle.HighlightedSelectedMarkups;

            this.normalClipPlanes = presentationStyle.NormalClipPlanes;
            this.selectedClipPlanes = presentationStyle.SelectedClipPlanes;
            this.highlightedClipPlanes = presentationStyle.HighlightedClipPlanes;
            this.highlightedSelectedClipPlanes = presentationStyle.HighlightedSelectedClipPlanes;

            this.normalGrids = presentationStyle.NormalGrids;
            this.selectedGrids = presentationStyle.SelectedGrids;
            this.highlightedGrids = presentationStyle.HighlightedGrids;
            this.highlightedSelectedGrids = presentationStyle.HighlightedSelectedGrids;
        }

        /// <summary>
        /// Gets a copy of the <see cref="PresentationStyle"/> object.
        /// </summary>
        /// <returns><see cref="PresentationStyle"/> object that is the copy of current <see cref="PresentationStyle"/> object.</returns>
        public virtual PresentationStyle Clone()
        {
            // Builds the copy with the copying constructor, so a derived class gets a plain
            // PresentationStyle back unless it overrides Clone.
            return new PresentationStyle(this);
        }

        /// <summary>
        /// Explicit ICloneable member that forwards to the typed Clone, so both paths give the same
        /// result.
        /// </summary>
        object ICloneable.Clone()
        {
            return Clone();
        }

        /// <summary>
        /// Copies data from the specified <see cref="IPresentationStyle"/>.
        /// </summary>
        /// <param name="presentationStyle"><see cref="IPresentationStyle"/> to get data from.</param>
        /// <exception cref="ArgumentNullException">The <paramref name="presentationStyle"/> is <b>null</b>.</exception>
        public virtual void CopyFrom(IPresentationStyle presentationStyle)
        {
            // Checks for null first, so a null argument leaves the current values untouched.
            if (presentationStyle == null)
                throw new ArgumentNullException("presentationStyle");

            // Overwrites every state field, including the hidden state and the normal states, with
            // nothing merged from the old values.
            this.hiddenObjects = presentationStyle.HiddenObjects;
            this.normalObjects = presentationStyle.NormalObjects;
            this.selectedObjects = presentationStyle.SelectedObjects;
            this.highlightedObjects = presentationStyle.HighlightedObjects;
            this.highlightedSelectedObjects = presentationStyle.HighlightedSelectedObjects;

            this.normalMarkups = presentationStyle.NormalMarkups;
            this.selectedMarkups = presentationStyle.SelectedMarkups;
            this.highlightedMarkups = presentationStyle.HighlightedMarkups;
            this.highlightedSelectedMarkups = presentationStyle.HighlightedSelectedMarkups;

            this.normalClipPlanes = presentationStyle.NormalClipPlanes;
            this.selectedClipPlanes = presentationStyle.SelectedClipPlanes;
            this.highlightedClipPlanes = presentationStyle.HighlightedClipPlanes;
            this.highlightedSelectedClipPlanes = presentationStyle.HighlightedSelectedClipPlanes;

            this.normalGrids = presentationStyle.NormalGrids;
            this.selectedGrids = presentationStyle.SelectedGrids;
            this.highlightedGrids = presentationStyle.HighlightedGrids;
            this.highlightedSelectedGrids = presentationStyle.HighlightedSelectedGrids;
        }

        /// <summary>
        /// Anything that is not an IPresentationStyle, null included, compares unequal. Any
        /// implementation with the same states compares equal, whatever its concrete type.
        /// </summary>
        public override bool Equals(object other)
        {
            // The type check also handles null, because the is operator is false for a null
            // reference.
            if (!(other is IPresentationStyle))
                return false;
            return Equals((IPresentationStyle)other);
        }

        /// <summary>
        /// Determines whether the specified Object is equal to the current Object.
        /// <para>
        /// For <see cref="PresentationStyle"/> objects: Equals returns true if the value of the <b>other</b> parameter is a <see cref="PresentationStyle"/>
        /// that is identical to the current instance.
        /// </para>
        /// </summary>
        /// <param name="other">The <see cref="IPresentationStyle"/> to compare with the current Object.</param>
        /// <returns><b>true</b> if the specified Object is equal to the current Object; otherwise, <b>false</b>.</returns>
        public bool Equals(IPresentationStyle other)
        {
            // Casting to object forces a reference comparison, so no overloaded equality operator
            // is used for this shortcut.
            if ((object)this == other)
                return true;

            // Reached only when this is not the same reference, so a null other is always unequal.
            if (other == null)
                return false;

            // Compares every state of every group. The grid states are read from this instance's
            // fields, so a derived class that overrides the grid getters is compared on the base
            // values for its own side.
            return
                this.HiddenObjects == other.HiddenObjects &&
                this.NormalObjects == other.NormalObjects &&
                this.SelectedObjects == other.SelectedObjects &&
                this.HighlightedObjects == other.HighlightedObjects &&
                this.HighlightedSelectedObjects == other.HighlightedSelectedObjects &&

                this.NormalMarkups == other.NormalMarkups &&
                this.SelectedMarkups == other.SelectedMarkups &&
                this.HighlightedMarkups == other.HighlightedMarkups &&
                this.HighlightedSelectedMarkups == other.HighlightedSelectedMarkups &&

                this.NormalClipPlanes == other.NormalClipPlanes &&
                this.SelectedClipPlanes == other.SelectedClipPlanes &&
                this.HighlightedClipPlanes == other.HighlightedClipPlanes &&
                this.HighlightedSelectedClipPlanes == other.HighlightedSelectedClipPlanes &&

                this.normalGrids == other.NormalGrids &&
                this.selectedGrids == other.SelectedGrids &&
                this.highlightedGrids == other.HighlightedGrids &&
                this.highlightedSelectedGrids == other.HighlightedSelectedGrids;
        }

        /// <summary>
        /// Combines the object, markup and clip plane states in nested groups. The grid states are
        /// left out, so styles differing only in grids share a hash; they are still told apart by
        /// Equals.
        /// </summary>
        public override int GetHashCode()
        {
            // All the states are enum values, so their hashes are stable for the lifetime of the
            // instance until a setter changes them.
            return Toolkit.HashCode.GetHashCode(
                this.HiddenObjects.GetHashCode(),
                Toolkit.HashCode.GetHashCode(this.NormalObjects.GetHashCode(), this.SelectedObjects.GetHashCode(), this.HighlightedObjects.GetHashCode(), this.HighlightedSelectedObjects.GetHashCode()),
                Toolkit.HashCode.GetHashCode(this.NormalMarkups.GetHashCode(), this.SelectedMarkups.GetHashCode(), this.HighlightedMarkups.GetHashCode(), this.HighlightedSelectedMarkups.GetHashCode()),
                Toolkit.HashCode.GetHashCode(this.NormalClipPlanes.GetHashCode(), this.SelectedClipPlanes.GetHashCode(), this.HighlightedClipPlanes.GetHashCode(), this.HighlightedSelectedClipPlanes.GetHashCode()));
        }

        /// <summary>
        /// Gets or sets the presentation style state of hidden reference objects.
        /// <para>Default value: <see cref="ReferenceObjectState.Hidden"/>.</para>
        /// </summary>
        public virtual ReferenceObjectState HiddenObjects
        {
            // Plain field access; all these properties are virtual, so the read-only default style
            // can override the setters.
            get { return this.hiddenObjects; }
            set { this.hiddenObjects = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of regular (non-selected, non-highlighted) reference objects.
        /// <para>Default value: <see cref="ReferenceObjectState.None"/>.</para>
        /// </summary>
        public virtual ReferenceObjectState NormalObjects
        {
            get { return this.normalObjects; }
            set { this.normalObjects = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of selected reference objects.
        /// <para>Default value: <see cref="ReferenceObjectState.Selected"/>.</para>
        /// </summary>
        public virtual ReferenceObjectState SelectedObjects
        {
            get { return this.selectedObjects; }
            set { this.selectedObjects = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted reference objects.
        /// <para>Default value: <see cref="ReferenceObjectState.Highlighted"/>.</para>
        /// </summary>
        public virtual ReferenceObjectState HighlightedObjects
        {
            get { return this.highlightedObjects; }
            set { this.highlightedObjects = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted selected reference objects.
        /// <para>Default value: <see cref="ReferenceObjectState.Selected | ReferenceObjectState.Highlighted"/>.</para>
        /// </summary>
        public virtual ReferenceObjectState HighlightedSelectedObjects
        {
            get { return this.highlightedSelectedObjects; }
            set { this.highlightedSelectedObjects = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of regular (non-selected, non-highlighted) markups.
        /// <para>Default value: <see cref="MarkupEntityState.None"/>.</para>
        /// </summary>
        public virtual MarkupEntityState NormalMarkups
        {
            get { return this.normalMarkups; }
            set { this.normalMarkups = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of selected markups.
        /// <para>Default value: <see cref="MarkupEntityState.Selected"/>.</para>
        /// </summary>
        public virtual MarkupEntityState SelectedMarkups
        {
            get { return this.selectedMarkups; }
            set { this.selectedMarkups = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted markups.
        /// <para>Default value: <see cref="MarkupEntityState.Highlighted"/>.</para>
        /// </summary>
        public virtual MarkupEntityState HighlightedMarkups
        {
            get { return this.highlightedMarkups; }
            set { this.highlightedMarkups = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted selected markups.
        /// <para>Default value: <see cref="MarkupEntityState.Highlighted"/>.</para>
        /// </summary>
        public virtual MarkupEntityState HighlightedSelectedMarkups
        {
            get { return this.highlightedSelectedMarkups; }
            set { this.highlightedSelectedMarkups = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of regular (non-selected, non-highlighted) clip planes.
        /// <para>Default value: <see cref="DynamicClippingPlaneState.None"/>.</para>
        /// </summary>
        public virtual DynamicClippingPlaneState NormalClipPlanes
        {
            get { return this.normalClipPlanes; }
            set { this.normalClipPlanes = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of selected clip planes.
        /// <para>Default value: <see cref="DynamicClippingPlaneState.Selected"/>.</para>
        /// </summary>
        public virtual DynamicClippingPlaneState SelectedClipPlanes
        {
            get { return this.selectedClipPlanes; }
            set { this.selectedClipPlanes = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted clip planes.
        /// <para>Default value: <see cref="DynamicClippingPlaneState.Highlighted"/>.</para>
        /// </summary>
        public virtual DynamicClippingPlaneState HighlightedClipPlanes
        {
            get { return this.highlightedClipPlanes; }
            set { this.highlightedClipPlanes = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted selected clip planes.
        /// <para>Default value: <see cref="DynamicClippingPlaneState.Highlighted"/>.</para>
        /// </summary>
        public virtual DynamicClippingPlaneState HighlightedSelectedClipPlanes
        {
            get { return this.highlightedSelectedClipPlanes; }
            set { this.highlightedSelectedClipPlanes = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of regular (non-selected, non-highlighted) grids.
        /// <para>Default value: <see cref="GridLineState.None"/>.</para>
        /// </summary>
        public virtual GridLineState NormalGrids
        {
            get { return this.normalGrids; }
            set { this.normalGrids = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of selected grids.
        /// <para>Default value: <see cref="GridLineState.Selected"/>.</para>
        /// </summary>
        public virtual GridLineState SelectedGrids
        {
            get { return this.selectedGrids; }
            set { this.selectedGrids = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted grids.
        /// <para>Default value: <see cref="GridLineState.Highlighted"/>.</para>
        /// </summary>
        public virtual GridLineState HighlightedGrids
        {
            get { return this.highlightedGrids; }
            set { this.highlightedGrids = value; }
        }

        /// <summary>
        /// Gets or sets the presentation style state of highlighted selected grids.
        /// <para>Default value: <see cref="GridLineState.Highlighted"/>.</para>
        /// </summary>
        public virtual GridLineState HighlightedSelectedGrids
        {
            get { return this.highlightedSelectedGrids; }
            set { this.highlightedSelectedGrids = value; }
        }
    }

    /// <summary>
    /// Presentation style of a graphics workspace.
    /// </summary>
    internal sealed class DefaultPresentationStyle : PresentationStyle
    {
        /// <summary>
        /// Represents the singleton instance of the DefaultPresentationStyle class.
        /// </summary>
        public static readonly DefaultPresentationStyle Instance = new DefaultPresentationStyle();

        /// <summary>
        /// The private constructor keeps Instance as the only instance, and it starts with the base
        /// defaults.
        /// </summary>
        private DefaultPresentationStyle()
        {
        }

        /// <summary>
        /// Rejects null as the base does, but copies nothing, so the shared default keeps its
        /// values.
        /// </summary>
        public override void CopyFrom(IPresentationStyle presentationStyle)
        {
            if (presentationStyle == null)
                throw new ArgumentNullException("presentationStyle");
        }

        /// <summary>
        /// These setters do nothing, so a caller can never change the shared default style through
        /// these properties.
        /// </summary>
        public override ReferenceObjectState HiddenObjects
        {
            get { return base.HiddenObjects; }
            set { }
        }

        public override ReferenceObjectState NormalObjects
        {
            get { return base.NormalObjects; }
            set { }
        }

        public override ReferenceObjectState SelectedObjects
        {
            get { return base.SelectedObjects; }
            set { }
        }

        public override ReferenceObjectState HighlightedObjects
        {
            get { return base.HighlightedObjects; }
            set { }
        }

        public override ReferenceObjectState HighlightedSelectedObjects
        {
            get { return base.HighlightedSelectedObjects; }
            set { }
        }

        /// <summary>
        /// The markup, clip plane and grid setters are also ignored.
        /// </summary>
        public override MarkupEntityState NormalMarkups
        {
            get { return base.NormalMarkups; }
            set { }
        }

        public override MarkupEntityState SelectedMarkups
        {
            get { return base.SelectedMarkups; }
            set { }
        }

        public override MarkupEntityState HighlightedMarkups
        {
            get { return base.HighlightedMarkups; }
            set { }
        }

        public override MarkupEntityState HighlightedSelectedMarkups
        {
            get { return base.HighlightedSelectedMarkups; }
            set { }
        }

        public override DynamicClippingPlaneState NormalClipPlanes
        {
            get { return base.NormalClipPlanes; }
            set { }
        }

        public override DynamicClippingPlaneState SelectedClipPlanes
        {
            get { return base.SelectedClipPlanes; }
            set { }
        }

        public override DynamicClippingPlaneState HighlightedClipPlanes
        {
            get { return base.HighlightedClipPlanes; }
            set { }
        }

        public override DynamicClippingPlaneState HighlightedSelectedClipPlanes
        {
            get { return base.HighlightedSelectedClipPlanes; }
            set { }
        }

        public override GridLineState NormalGrids
        {
            get { return base.NormalGrids; }
            set { }
        }

        public override GridLineState SelectedGrids
        {
            get { return base.SelectedGrids; }
            set { }
        }

        public override GridLineState HighlightedGrids
        {
            get { return base.HighlightedGrids; }
            set { }
        }

        public override GridLineState HighlightedSelectedGrids
        {
            get { return base.HighlightedSelectedGrids; }
            set { }
        }
    }
}
