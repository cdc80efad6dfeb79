/*
 * Base class that keeps creation and modification timestamps, the actors behind them, and an
 * ordered list of key/value properties that can also be read as a dictionary.
 */
using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel
{
    /// <summary>
    /// Base of the object model: timestamps, actors and a list of free-form properties.
    /// </summary>
    [SerializableClass]
    public abstract class DorsaviaObject : DukeBindableObject
    {
        [SerializableField("created")]
        private DateTime? _created;

        [SerializableField("modified")]
        private DateTime? _modified;

        /// <summary>
        /// These carry no [SerializableField], so DukeXmlSerializer neither writes nor reads the
        /// actors; only the timestamps travel.
        /// </summary>
        private IDukeBindableObjectActor _creatingActor;
        private IDukeBindableObjectActor _modifyingActor;

        /// <summary>
        /// FieldName gives DukeXmlSerializer the element name for each written property. On
        /// reading, this existing list is cleared and refilled in place rather than replaced.
        /// </summary>
        [FieldName(ObjectProperty.FieldNamePropertyAttachedObject)]
        [SerializableField("objectProperties", SerializableFieldRelation.OneToMany)]
        private readonly IList<ObjectProperty> _objectProperties = new List<ObjectProperty>();

        protected DorsaviaObject()
        {
        }

        public override IDukeBindableObjectActor ModifyingActor
        {
            get { return _modifyingActor; }
            set { _modifyingActor = value; }
        }

        public override IDukeBindableObjectActor CreatingActor
        {
            get { return _creatingActor; }
            set { _creatingActor = value; }
        }

        public override DateTime? Modified
        {
            get { return _modified; }
            set { _modified = value; }
        }

        public override DateTime? Created
        {
            get { return _created; }
            set { _created = value; }
        }

        /// <summary>
        /// The attached properties by key; a later property with the same key wins.
        /// </summary>
        public IDictionary<string, ObjectProperty> ObjectPropertyDictionary
        {
            get
            {
                // A new dictionary is built on each get, so edits to the returned dictionary never
                // reach _objectProperties. Null properties and properties with a null key are
                // skipped.
                var dictionary = new Dictionary<string, ObjectProperty>();
                foreach (ObjectProperty property in _objectProperties)
                {
                    if (property != null && property.Key != null)
                    {
                        dictionary[property.Key] = property;
                    }
                }
                return dictionary;
            }
        }
    }
}
