/*
 * Wraps a ModelGroup in a ModelGroupViewModel and exposes it as a bindable entry of a ModelList.
 * Name, IsExpanded and NewVersionAvailableInGroup read and write through to the wrapped view
 * model. IsRemoving, IsVisible, IsSelected and IsHighlighted are held only in this object. Each
 * setter raises change notification through BindingSource; every setter except Name does so only
 * when the value actually changes. Changing IsExpanded also refreshes the owning list's Items.
 */
namespace Tekla.Reviewer.ViewModel.Models
{
    using System;
    using Tekla.BIM.Toolkit;
    using Tekla.Reviewer.Primitives;

    public sealed class ModelListItemGroup : BindingSource
    {
        /// <summary>
        /// The owning list is kept only so its Items can be refreshed when IsExpanded changes.
        /// </summary>
        private readonly ModelList modelList;
        private bool removing;
        /// <summary>
        /// Nullable, so it starts as null rather than false; bindings can see a third state
        /// distinct from shown or hidden.
        /// </summary>
        private bool? visible;
        private bool isSelected;
        private bool isHighlighted;

        /// <summary>
        /// Initializes a new instance of the <see cref="ModelListItemGroup"/> class.
        /// </summary>
        public ModelListItemGroup(ModelList modelList, ModelGroup modelGroup)
        {
            // Both arguments are required; the checks throw before any field is set.
            if (modelList == null)
            {
                throw new ArgumentNullException("modelList");
            }

            if (modelGroup == null)
            {
                throw new ArgumentNullException("modelGroup");
            }

            this.modelList = modelList;
            // The group is wrapped once here, and the ModelGroup property reads it back through
            // this wrapper rather than holding its own reference.
            ModelGroupViewModel = new ModelGroupViewModel(modelGroup);
        }

        public ModelGroupViewModel ModelGroupViewModel
        {
            get; private set;
        }

        public string Name
        {
            get
            {
                return ModelGroupViewModel.Name;
            }
            set
            {
                // Unlike the other setters, there is no equality check, so notification is raised
                // even when the same name is assigned.
                ModelGroupViewModel.Name = value;
                RaisePropertyChanged("Name");
            }
        }

        public string PreviousName
        {
            get; set;
        }

        public bool IsRemoving
        {
            get
            {
                return this.removing;
            }

            set
            {
                if (this.removing != value)
                {
                    this.removing = value;
                    RaisePropertyChanged("IsRemoving");
                }
            }
        }

        public bool IsExpanded
        {
            get { return ModelGroupViewModel.IsExpanded; }
            set
            {
                if (ModelGroupViewModel.IsExpanded != value)
                {
                    ModelGroupViewModel.IsExpanded = value;
                    RaisePropertyChanged("IsExpanded");
                    // The refresh runs after the new state is stored and announced, so the list
                    // reads the updated IsExpanded value.
                    modelList.Items.Refresh();
                }
            }
        }

        public bool? IsVisible
        {
            get { return this.visible; }
            set
            {
                if (this.visible != value)
                {
                    this.visible = value;
                    RaisePropertyChanged("IsVisible");
                }
            }
        }

        public bool IsHighlighted
        {
            get
            {
                return this.isHighlighted;
            }

            set
            {
                if (this.isHighlighted != value)
                {
                    this.isHighlighted = value;
                    RaisePropertyChanged("IsHighlighted");
                }
            }
        }

        public bool IsSelected
        {
            get
            {
                return this.isSelected;
            }

            set
            {
                if (this.isSelected != value)
                {
                    this.isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool NewVersionAvailableInGroup
        {
            get
            {
                return ModelGroupViewModel.NewVersionAvailableInGroup;
            }

            set
            {
                if (ModelGroupViewModel.NewVersionAvailableInGroup != value)
                {
                    ModelGroupViewModel.NewVersionAvailableInGroup = value;
                    RaisePropertyChanged("NewVersionAvailableInGroup");
                    // A second notification is raised so bindings to UpdatedModelsAvailable are
                    // re-read whenever this flag changes.
                    RaisePropertyChanged("UpdatedModelsAvailable");
                }
            }
        }

        public ModelGroup ModelGroup
        {
            get
            {
                return ModelGroupViewModel.ModelGroup;
            }
        }
    }
}
