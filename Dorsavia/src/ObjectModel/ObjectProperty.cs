/*
 * Models a key/value property with an optional owner and nested child properties. Every
 * constructor funnels into the four-argument one, which stores the owner id, property id, key and
 * value. The `Id` override and `PropertyId` read and write the same `_propertyId`, so they can
 * never disagree. The owner object is kept in a list that holds at most one entry, and the child
 * properties are a list that callers can change through `ChildProperties` or `AddChildProperty`.
 */
using System;
using System.Collections.Generic;
using Dorsavia.Types;

namespace Dorsavia.ObjectModel
{
    /// <summary>
    /// Generic class for adding arbitrary properties to ObjectModel objects.
    /// </summary>
    [SerializableClass("Property")]
    public class ObjectProperty : DorsaviaObject
    {
        public const string FieldNamePropertyObjectDefaultConnection = "propertyObjectConnection";

        //Separate field name for DAO property values -> ObjectProperty.
        public const string FieldNamePropertyAttachedObject = "propertyObjectConnection";

        public const string FieldNameChildProperties = "childProperties";

        //ObjectProperty parent model.
        [FieldName(FieldNamePropertyObjectDefaultConnection)]
        [SerializableField("propertyOwner")]
        private readonly IList<DorsaviaObject> _propertyOwner = new List<DorsaviaObject>(1); //Max one parent

        //Storage for child values. ChildProperties can be used in recursive structures, when needed.
        [FieldName(FieldNameChildProperties)]
        [SerializableField(FieldNameChildProperties)]
        private readonly IList<ObjectProperty> _childProperties = new List<ObjectProperty>();

        /// <summary>
        /// Unlike the owner id, parent id, key and value, this id has no `SerializableField`
        /// attribute of its own.
        /// </summary>
        private Guid? _propertyId;
        [SerializableField("propertyOwnerId")]
        private Guid? _propertyOwnerId;
        [SerializableField("propertyParentId")]
        private Guid? _propertyParentId;
        [SerializableField("key", 256)]
        private string _key;
        [SerializableField("value", 4096)]
        private string _value;

        /// <summary>
        /// Chains through the three-argument overload, which supplies a fresh `Guid` as the
        /// property id, so the new instance has a random id and a null owner, key and value.
        /// </summary>
        public ObjectProperty()
            : this((Guid?)null)
        {
            //NOP
        }

        public ObjectProperty(Guid? propertyOwnerId)
            : this(propertyOwnerId, null, null)
        {
            //NOP
        }

        /// <summary>
        /// The only chain that keeps the caller's property id as given, so passing null leaves `Id`
        /// null.
        /// </summary>
        public ObjectProperty(Guid? propertyOwnerId, Guid? propertyId)
            : this(propertyOwnerId, propertyId, null, null)
        {
            //NOP
        }

        /// <summary>
        /// `Guid.NewGuid()` lands in the owner-id slot, so the owner id is a new random `Guid`
        /// rather than null, and the next constructor adds a second random `Guid` as the property
        /// id.
        /// </summary>
        public ObjectProperty(string key, string value)
            : this(Guid.NewGuid(), key, value)
        {
            //NOP
        }

        public ObjectProperty(Guid? propertyOwnerId, string key, string value)
            : this(propertyOwnerId, Guid.NewGuid(), key, value)
        {
            //NOP
        }

        public ObjectProperty(Guid? propertyOwnerId, Guid? propertyId, string key, string value)
        {
            _propertyId = propertyId;
            _propertyOwnerId = propertyOwnerId;
            _key = key;
            _value = value;
        }

        #region LANNELIO ObjectModel mandatory properties
        #region Object identification and binding
        /// <summary>
        /// Backed by `_propertyId`, the same field as `PropertyId`, so setting either one changes
        /// both.
        /// </summary>
        override public Guid? Id
        {
            get
            {
                return _propertyId;
            }
            set
            {
                _propertyId = value;
            }
        }
        #endregion
        #endregion

        #region Dorsavia ObjectProperty properties.
        /// <summary>
        /// Unique identifier of this property.
        /// </summary>
        public Guid? PropertyId 
        {
            get 
            {
                return _propertyId;
            }
            set 
            {
                _propertyId = value;
            }
        }

        public Guid? PropertyOwnerId 
        {
            get 
            {
                return _propertyOwnerId;
            }
            set 
            {
                _propertyOwnerId = value;
            }
        }

        public Guid? PropertyParentId 
        {
            get 
            {
                return _propertyParentId;
            }
            set 
            {
                _propertyParentId = value;
            }
        }

        public string Key 
        {
            get 
            {
                return _key;
            }
            set 
            {
                _key = value;
            }
        }

        public string Value 
        {
            get 
            {
                return _value;
            }
            set 
            {
                _value = value;
            }
        }

        /// <summary>
        /// The owner of this property, if any.
        /// </summary>
        public DorsaviaObject PropertyOwner 
        {
            // Returns the first list entry, or null while the list is empty.
            get 
            {
                if (_propertyOwner.Count > 0)
                {
                    return _propertyOwner[0];
                }
                return null;
            }
            // Clearing before adding keeps at most one owner, and assigning null just leaves the
            // list empty.
            set 
            {
                _propertyOwner.Clear();
                if (value != null)
                {
                    _propertyOwner.Add(value);
                }
            }
        }

        /// <summary>
        /// Hands out the live backing list, so callers' edits change this object's children
        /// directly.
        /// </summary>
        public IList<ObjectProperty> ChildProperties 
        {
            get 
            {
                return _childProperties;
            }
        }
        #endregion

        /// <summary>
        /// Appends without checking for null or duplicates, and does not set the child's
        /// `PropertyParentId`.
        /// </summary>
        public void AddChildProperty(ObjectProperty child)
        {
            _childProperties.Add(child);
        }
    }
}
