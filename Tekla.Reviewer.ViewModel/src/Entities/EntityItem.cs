/*
 * Wraps one selectable entity as a bindable list row. The constructor reads the entity's model
 * info and attributes once and fixes the name, model, date and author strings. The counter
 * properties read live from the entity, but the UI learns of changes only when RefreshProperties
 * is called. Enumerating the item yields exactly that one entity, so code that flattens
 * IEnumerable<ISelectableEntity> rows treats single items and groups alike.
 */
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Globalization;
using Tekla.Reviewer.ViewModel.Settings;
using Tekla.WPF;
using Tekla.WPF.Settings;
using Tekla.CollectionExtensions;
using Tekla.Reviewer;

namespace Tekla.Reviewer.ViewModel.Entities
{
    public sealed class EntityItem : BindingSource, IEnumerable<ISelectableEntity>, IViewModelItem
    {
        bool _isSelected;
        bool _isHighlighted;

        /// <summary>
        /// modelsInterface is used without a null check, while a null selectableEntity is rejected
        /// with ArgumentNullException.
        /// </summary>
        public EntityItem(IModels modelsInterface, ISelectableEntity selectableEntity)
        {
            if (selectableEntity == null)
                throw new System.ArgumentNullException("selectableEntity");
            SelectableEntity = selectableEntity;

            // Use the __actual__ ModelInfo, not a base class,
            // in order to get ModelName.
            var entityModelInfo = modelsInterface.GetModelInfo(selectableEntity.ReferenceObject);

            // The attributes list is used to populate the object name.
            Attributes = modelsInterface.GetAttributes(selectableEntity.ReferenceObject);

            // Set the object name first from the attributes list
            // and secondly from the actual primitive's type.
            ObjectName = Attributes.GetValueOrDefault("Name")
                         ?? selectableEntity.ReferenceObject.ReferenceObjectClass.TypeInFormat.ToString();

            // Set the model name based on the model responsible
            // for an actual ModelInfo.
            if (entityModelInfo != null)
            {
                // All three strings come from the model file that owns the entity; a null user
                // name becomes an empty string.
                ModelName = entityModelInfo.ModelFile.Name;
                // The timestamp is converted to local time and formatted with the current culture
                // once, so the text does not follow later culture changes.
                ModificationDate = (entityModelInfo.ModelFile.Timestamp).ToLocalTime()
                    .ToString(CultureInfo.CurrentCulture);
                AuthorName = entityModelInfo.ModelFile.UserName ?? string.Empty;
            }
            else
            {
                ModelName = "Not found";
                ModificationDate = "Not found";
                AuthorName = "Not found";
            }
        }

        /// <summary>
        ///  Manually refresh UI bindings
        /// </summary>
        public void RefreshProperties()
        {
            // The counters have no setters and read the entity's current values, so callers must
            // call this after counters change for bound views to update.
            RaisePropertyChanged("IssueCounter");
            RaisePropertyChanged("DocumentCounter");
            RaisePropertyChanged("NoteCounter");
        }

        #region IEnumerable Members

        /// <summary>
        /// Yields SelectableEntity once, so SelectMany over a list of rows gives one entity per
        /// EntityItem.
        /// </summary>
        public IEnumerator<ISelectableEntity> GetEnumerator()
        {
            yield return SelectableEntity;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        #endregion

        public bool IsSelected
        {
            get { return _isSelected; }
            set
            {
                // Notification is raised only on an actual change, so setting the same value twice
                // raises nothing.
                if (value != _isSelected)
                {
                    _isSelected = value;
                    RaisePropertyChanged("IsSelected");
                }
            }
        }

        public bool IsHighlighted
        {
            get { return _isHighlighted; }
            set
            {
                if (value != _isHighlighted)
                {
                    _isHighlighted = value;
                    RaisePropertyChanged("IsHighlighted");
                }
            }
        }

        public int DocumentCounter
        { get { return SelectableEntity == null ? 0 : SelectableEntity.DocumentCounter; } }

        public int NoteCounter
        { get { return SelectableEntity == null ? 0 : SelectableEntity.NoteCounter; } }

        public int IssueCounter
        { get { return SelectableEntity == null ? 0 : SelectableEntity.IssueCounter; } }

        public string ModelName { get; private set; }

        public string ObjectName { get; private set; }

        public string ModificationDate { get; private set; }

        public string AuthorName { get; private set; }

        public object SortProperty { get; set; }

        public object SortValueProperty { get; set; }

        public ISelectableEntity SelectableEntity { get; private set; }

        public IDictionary<string, string> Attributes { get; private set; }
    }
}
