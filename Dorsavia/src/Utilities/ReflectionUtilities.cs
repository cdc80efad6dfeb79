using System;
using System.Collections.Generic;
using System.Reflection;
using Dorsavia.Types;

namespace Dorsavia.Utilities
{
    /// <summary>
    /// Class ReflectionUtilities
    /// </summary>
    /// -----------------------------------------------------------------------------------------
    public sealed class ReflectionUtilities
    {
        /// <summary>
        /// Constructs a new instance of ReflectionUtilities.
        /// </summary>
        private ReflectionUtilities()
        {
        }

        /// <summary>
        /// Returns a clone of the given <see cref="IDukeSerializableObject"/>.
        /// </summary>
        /// <typeparam name="TObject">The class that implements <see cref="IDukeSerializableObject"/>.</typeparam>
        /// <param name="objectToClone">The object to clone.</param>
        /// <param name="shallowCopy">If true, only primitive fields are cloned, other fields are copied by reference.</param>
        /// <returns>A clone of the given object.</returns>
        public static TObject CloneSerializableObject<TObject>(TObject objectToClone, bool shallowCopy)
            where TObject: class, IDukeSerializableObject
        {
            // The runtime type is used, not TObject, so subclasses are cloned as themselves. That
            // type needs a public parameterless constructor.
            Type classType = objectToClone.GetType();
            TObject clone = Activator.CreateInstance(classType) as TObject;
            // Id is copied explicitly because it need not be backed by an attributed field.
            clone.Id = objectToClone.Id;

            Type attributeType = typeof(SerializableFieldAttribute);
            IList<KeyValuePair<Attribute, FieldInfo>> attributedFields = ReflectionUtilities.GetAttributedFields(classType, attributeType, true);
            foreach (KeyValuePair<Attribute, FieldInfo> objectField in attributedFields)
            {
                Object objectFieldValue = objectField.Value.GetValue(objectToClone);
                // Null values and values that are neither lists nor serializable objects are
                // always copied by reference. Lists and serializable objects are copied by
                // reference only when shallowCopy is true.
                if (shallowCopy || ShallowCloneSerializableObjectField(objectFieldValue))
                {
                    objectField.Value.SetValue(clone, objectFieldValue);
                }
                else
                {
                    Object objectFieldClone = null;

                    // Recursively clone all fields that are lists
                    System.Collections.IList fieldAsList = objectFieldValue as System.Collections.IList;
                    if (fieldAsList != null)
                    {
                        System.Collections.IList objectFieldValueClone = null;
                        // A generic list is rebuilt as a new instance of its own closed type. A
                        // non-generic list becomes an ArrayList, and an array a new array of its element type.
                        if (fieldAsList.GetType().IsGenericType)
                        {
                            objectFieldValueClone = CreateInstanceOfGenericClass(fieldAsList.GetType(), objectFieldValue.GetType().GetGenericArguments()) as System.Collections.IList;
                        }
                        else
                        {
                            objectFieldValueClone = new System.Collections.ArrayList();
                        }

                        for (int i = 0; i < fieldAsList.Count; i++)
                        {
                            Object itemListContent = fieldAsList[i];

                            IDukeSerializableObject itemListContentAsSerializableObject = itemListContent as IDukeSerializableObject;
                            IDukeSerializableObject itemListContentClone = null;
                            if (itemListContentAsSerializableObject != null)
                            {
                                // This branch only runs when shallowCopy is false, so nested
                                // objects are deep-cloned too. Cyclic references would recurse
                                // without end.
                                itemListContentClone = CloneSerializableObject<IDukeSerializableObject>(itemListContentAsSerializableObject, shallowCopy);
                                itemListContentClone.Id = itemListContentAsSerializableObject.Id;
                            }
                            objectFieldValueClone.Add(itemListContentAsSerializableObject != null ? (Object)itemListContentClone : itemListContent);
                        }
                        objectFieldClone = objectFieldValueClone;
                        if (fieldAsList is Array)
                        {
                            objectFieldClone = ((System.Collections.ArrayList)objectFieldValueClone).ToArray(fieldAsList.GetType().GetElementType());
                        }
                    }
                    else
                    {
                        // Recursively clone all fields that are serializable objects
                        IDukeSerializableObject objectFieldAsSerializableObject = objectFieldValue as IDukeSerializableObject;
                        IDukeSerializableObject objectFieldValueClone = null;
                        if (objectFieldAsSerializableObject != null)
                        {
                            objectFieldValueClone = CloneSerializableObject<IDukeSerializableObject>(objectFieldAsSerializableObject, shallowCopy);
                            objectFieldValueClone.Id = objectFieldAsSerializableObject.Id;
                        }
                        objectFieldClone = objectFieldValueClone;
                    }
                    objectField.Value.SetValue(clone, objectFieldClone);
                }


            }
            return clone;
        }

        /// <summary>
        /// Creates and returns an instance of the given class with the given
        /// generic type arguments. For example, if genericClass is a fully qualified
        /// name of List&lt;&gt;, genericTypeArguments may be an array with a single element String.
        /// </summary>
        /// <param name="genericClass">The class of which an instance to create.</param>
        /// <param name="genericTypeArguments">The parameterized generic type arguments.</param>
        /// <returns>The new instance.</returns>
        public static Object CreateInstanceOfGenericClass(Type genericClass, Type[] genericTypeArguments)
        {
            Object instance = null;
            Type typeToInstanciate = genericClass;
            // Only open generic types are closed with the given arguments. An already closed type
            // is instantiated as is and the arguments are ignored.
            if (typeToInstanciate.ContainsGenericParameters)
            {
                typeToInstanciate = typeToInstanciate.MakeGenericType(genericTypeArguments);
            }
            instance = Activator.CreateInstance(typeToInstanciate);
            return instance;
        }

        /// <summary>
        /// Returns a clone of the given object. The clone is an instance of the same class as the given object.
        /// The clone is shallow copy of object: only attributed fields of the given object are copied to the clone.
        /// Fields may be inherited from the super classes.
        /// </summary>
        /// <typeparam name="TObject">The class to clone.</typeparam>
        /// <param name="objectToClone">The object to clone.</param>
        /// <param name="attributeClass">The attribute of which values are cloned.</param>
        /// <param name="includeBaseClassFields">If true, base class fields are cloned.</param>
        /// <returns>The clone of the given object.</returns>
        public static TObject CloneAttributedFields<TObject>(TObject objectToClone, Type attributeClass, bool includeBaseClassFields)
            where TObject: class
        {
            // The runtime type is used, so the clone matches subclasses. Only attributed fields
            // are copied, by reference; all other fields keep their constructor defaults.
            Type classType = ((Object)objectToClone).GetType();
            TObject clone = Activator.CreateInstance(classType) as TObject;

            IList<KeyValuePair<Attribute, FieldInfo>> attributedFields = ReflectionUtilities.GetAttributedFields(classType, attributeClass, includeBaseClassFields);
            foreach (KeyValuePair<Attribute, FieldInfo> objectField in attributedFields)
            {
                Object objectFieldValue = objectField.Value.GetValue(objectToClone);
                objectField.Value.SetValue(clone, objectFieldValue);
            }

            return clone;
        }

        /// <summary>
        /// Returns a list of class fields, that are attributed with the given attribute (attributeClass).
        /// </summary>
        /// <param name="objectClass">The class to inspect for attributed fields.</param>
        /// <param name="attributeClass">The attribute class that is searched for.</param>
        /// <param name="includeBaseClassFields">If true, attributed fields of the base classes are also included in the result.</param>
        /// <returns>The list of attributed fields.</returns>
        public static IList<KeyValuePair<Attribute, FieldInfo>> GetAttributedFields(Type objectClass, Type attributeClass, bool includeBaseClassFields)
        {
            IList<KeyValuePair<Attribute, FieldInfo>> attributedFields = null;
            // Returns null, not an empty list, when either type is null.
            if (objectClass != null && attributeClass != null)
            {
                attributedFields = new List<KeyValuePair<Attribute, FieldInfo>>();
                GetAttributedFields(objectClass, attributeClass, includeBaseClassFields, attributedFields);
            }
            return attributedFields;
        }

        /// <summary>
        /// Returns the assembly attribute of the given type for the calling assembly. If there is no entry assembly
        /// or the entry assembly does not have an attribute of the given type, null is returned. In case of multiple 
        /// attributes of the same type, the first one is returned.
        /// </summary>
        /// <param name="attributeType">The type of the attribute.</param>
        /// <returns>The assembly attribute value.</returns>
        public static Object GetEntryAssemblyAttribute(Type attributeType)
        {
            System.Reflection.Assembly assembly = System.Reflection.Assembly.GetEntryAssembly();
            return GetAssemblyAttribute(assembly, attributeType);
        }

        /// <summary>
        /// Returns the assembly attribute of the given type for the given assembly. If there is no assembly
        /// or assembly does not have an attribute of the given type, null is returned. In case of multiple attributes
        /// of the same type, the first one is returned.
        /// </summary>
        /// <param name="assembly">The assembly, or null.</param>
        /// <param name="attributeType">The type of the attribute.</param>
        /// <returns>The assembly attribute.</returns>
        public static Object GetAssemblyAttribute(System.Reflection.Assembly assembly, Type attributeType)
        {
            Object ret = null;
            if (assembly != null)
            {
                Object[] attributes = assembly.GetCustomAttributes(attributeType, false);
                ret = (attributes != null && attributes.Length > 0 ? attributes[0] : null);
            }
            return ret;
        }

        private static void GetAttributedFields(Type objectClass, Type attributeClass, bool includeBaseClassFields, IList<KeyValuePair<Attribute, FieldInfo>> attributedFields)
        {
            // Recursing before collecting this class's fields puts base-class fields first in the
            // result.
            if (includeBaseClassFields)
            {
                //
                // Get attributed fields from the base class)
                //
                Type superclass = objectClass.BaseType;
                // The recursion stops at a type with no base type.
                if (superclass != null && superclass.IsClass)
                {
                    GetAttributedFields(superclass, attributeClass, true, attributedFields);
                }
            }

            //
            // Get attributed fields from this class
            //
            System.Reflection.FieldInfo[] allObjectFields = objectClass.GetFields(System.Reflection.BindingFlags.NonPublic | System.Reflection.BindingFlags.Public | System.Reflection.BindingFlags.Instance);
            IList<System.Reflection.FieldInfo> attributedObjectFields =
                System.Linq.Enumerable.ToList(System.Linq.Enumerable.Where<System.Reflection.FieldInfo>(allObjectFields, delegate(System.Reflection.FieldInfo objectField) { return FieldHasAttribute(objectField, attributeClass); }));
            foreach (System.Reflection.FieldInfo attributedField in attributedObjectFields)
            {
                //
                // SerializableField attribute is not inherited: only the first attribute is checked
                //
                Attribute attributeInstance = System.Linq.Enumerable.First(attributedField.GetCustomAttributes(attributeClass, false)) as Attribute;
                attributedFields.Add(new KeyValuePair<Attribute, FieldInfo>(attributeInstance, attributedField));
            }
        }

        /// <summary>
        /// Tests if the field has the given attribute.
        /// </summary>
        /// <param name="objectField">The field to test.</param>
        /// <param name="attributeClass">The attribute.</param>
        /// <returns>True, if the field has the attribute, otherwise false.</returns>
        private static bool FieldHasAttribute(System.Reflection.FieldInfo objectField, Type attributeClass)
        {
            // The exact type is compared, so attributes derived from attributeClass do not count.
            return System.Linq.Enumerable.Any<Attribute>(System.Linq.Enumerable.Cast<Attribute>(objectField.GetCustomAttributes(attributeClass, false)), delegate(Attribute attribute) { return attribute.GetType().Equals(attributeClass); });
        }

        /// <summary>
        /// Tests if the given values should be clone by reference.
        /// </summary>
        /// <param name="fieldValue">The field value to check.</param>
        /// <returns>True, if the value is "primitive", and therefore should be cloned by reference.</returns>
        private static Boolean ShallowCloneSerializableObjectField(Object fieldValue)
        {
            // The initial true is always overwritten on the next line.
            Boolean cloneByReference = true;
            cloneByReference = (fieldValue == null
                        || (!(fieldValue is System.Collections.IList)
                            && !(fieldValue is IDukeSerializableObject))
                        );
            return cloneByReference;
        }

    }

}
