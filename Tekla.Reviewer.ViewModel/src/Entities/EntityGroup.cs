using System;
using System.Collections.Generic;
using System.Drawing;
using System.Linq;
using Tekla.BIM.Toolkit;
using Tekla.Reviewer.Resources;

namespace Tekla.Reviewer.ViewModel.Entities
{
    /// <summary>
    /// A provider of collection blades for navigator.
    /// </summary>
    public sealed class EntityGroup : BindingSource
    {
        #region Fields

        private IEnumerable<ModelPart> parts;
        private object name;
        private bool isExpanded;
        private readonly EntityList entityList;

        #endregion

        #region Constructors

        /// <summary>
        /// Initializes a new instance of the <see cref="EntityGroup" /> class.
        /// </summary>
        /// <param name="entityList">Entity model, where the blades belong.</param>
        /// <exception cref="ArgumentNullException"><paramref name="entityList"/> is null.</exception>
        public EntityGroup(EntityList entityList)
        {
            if (entityList == null)
            {
                throw new ArgumentNullException("entityList");
            }

            this.entityList = entityList;
        }

        #endregion

        #region Properties

        /// <summary>
        /// Sets or gets collection of the collection blades.
        /// </summary>
        /// <value>The collection of blades.</value>
        public IEnumerable<ModelPart> Parts
        {
            get
            {
                // Never returns null, so Count, the sums and the state properties see an empty
                // group rather than throwing.
                return this.parts ?? Enumerable.Empty<ModelPart>();
            }

            set
            {
                // Compares references, so assigning a different sequence with the same parts still
                // raises the notification, and changes inside the same sequence raise none.
                if (this.parts != value)
                {
                    this.parts = value;
                    RaisePropertyChanged("Parts");
                }
            }
        }

        /// <summary>
        /// Sets or gets the name of the group.
        /// </summary>
        /// <value>The name of the group.</value>
        public object Name
        {
            get
            {
                return this.name;
            }

            set
            {
                // Name is an object, so this is a reference comparison; two equal boxed values or
                // separate equal strings count as a change.
                if (this.name != value)
                {
                    this.name = value;
                    RaisePropertyChanged("Name");
                }
            }
        }

        /// <summary>
        /// Gets the collection blades count.
        /// </summary>
        /// <value>The blades count.</value>
        public int Count
        {
            get
            {
                // Parts is enumerated again on every read, here and in each aggregate property; a
                // lazy sequence is re-evaluated each time.
                return Parts.Count();
            }
        }

        /// <summary>
        /// Gets the custom color of the part.
        /// </summary>
        /// <value>The custom color.</value>
        public Color? CustomColor
        {
            get
            {
                Color? color = null;
                foreach (ModelPart part in Parts)
                {
                    // The first part's color is always taken, so a null first color is kept and
                    // then compared with the next part. The result is null when the group is empty
                    // or any two parts differ.
                    if (!color.HasValue)
                    {
                        color = part.CustomColor;
                    }
                    else if (color.Value != part.CustomColor)
                    {
                        // Stops at the first mismatch, so the remaining parts are not enumerated.
                        return null;
                    }
                }

                return color;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is visible.
        /// </summary>
        /// <value><c>true</c> if all parts are visible; <c>null</c> if only some are; otherwise, <c>false</c>.</value>
        public bool? IsVisible
        {
            get
            {
                bool oneVisible = false;
                bool allVisible = true;
                foreach (ModelPart part in Parts)
                {
                    if (part.IsVisible)
                    {
                        oneVisible = true;
                    }
                    else
                    {
                        allVisible = false;
                    }
                }

                // An empty group gives true, since allVisible starts true and no part clears it.
                // Example: 3 of 5 parts visible gives null; 0 of 5 gives false.
                return allVisible ? true : oneVisible ? (bool?)null : false;
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is selected.
        /// </summary>
        /// <value><c>true</c> if this instance is selected; otherwise, <c>false</c>.</value>
        public bool IsSelected
        {
            get
            {
                // All returns true for an empty group, so a group with no parts reports itself as
                // selected.
                return Parts.All(i => i.IsSelected);
            }
        }

        /// <summary>
        /// Gets a value indicating whether this instance is highlighted.
        /// </summary>
        /// <value><c>true</c> if this instance is highlighted; otherwise, <c>false</c>.</value>
        public bool IsHighlighted
        {
            get
            {
                // Any returns false for an empty group; a single highlighted part makes the whole
                // group highlighted.
                return Parts.Any(i => i.IsHighlighted);
            }
        }

        /// <summary>
        /// Gets or sets a value indicating whether this instance is expanded.
        /// </summary>
        /// <value><c>true</c> if this instance is expanded; otherwise, <c>false</c>.</value>
        public bool IsExpanded
        {
            get
            {
                return this.isExpanded;
            }

            set
            {
                if (this.isExpanded != value)
                {
                    this.isExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    // The owning list is refreshed after the notification so it can react to the
                    // new expanded state; this happens only when the value actually changes.
                    this.entityList.Refresh(false);
                }
            }
        }

        /// <summary>
        /// Gets the total number of notes of the parts.
        /// </summary>
        /// <value>The number of notes.</value>
        public int Notes
        {
            get
            {
                // Sums are checked for overflow by LINQ and throw rather than wrap.
                return Parts.Sum(i => i.Notes);
            }
        }

        /// <summary>
        /// Gets the total number of documents of the parts.
        /// </summary>
        /// <value>The number of documents.</value>
        public int Documents
        {
            get
            {
                return Parts.Sum(i => i.Documents);
            }
        }

        /// <summary>
        /// Gets the total number of conflicts of the parts.
        /// </summary>
        /// <value>The number of conflicts.</value>
        public int Conflicts
        {
            get
            {
                return Parts.Sum(i => i.Conflicts);
            }
        }

        #endregion

        #region Methods

        /// <summary>
        /// Refreshes the part representation. Fires only PropertyChange event.
        /// </summary>
        public void RefreshCustomColor()
        {
            // The aggregate properties store nothing, so callers must invoke these after changing
            // part state to update bindings.
            RaisePropertyChanged("CustomColor");
        }

        /// <summary>
        /// Refreshes the visiblity..
        /// </summary>
        public void RefreshVisiblity()
        {
            RaisePropertyChanged("IsVisible");
        }

        /// <summary>
        /// Refreshes the selection..
        /// </summary>
        public void RefreshSelection()
        {
            RaisePropertyChanged("IsSelected");
        }

        /// <summary>
        /// Refreshes the hightlighting..
        /// </summary>
        public void RefreshHightlighting()
        {
            RaisePropertyChanged("IsHighlighted");
        }

        #endregion
    }
}
