/*
 * Converts serializable objects to and from XML by reflection over their [SerializableField]
 * fields. Writing walks the object graph through ToElement, WriteValue and ToText, keeping a path
 * of the objects still open so that a back relation ends the walk. Reading goes the other way
 * through ReadObject, ReadValue and FromText, building each object from its class attribute. Both
 * directions share SerializableFields and the same field-name rules.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Globalization;
using System.IO;
using System.Linq;
using System.Reflection;
using System.Xml;
using System.Runtime.Serialization;
using System.Xml.Linq;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// Writes and reads <see cref="IDukeSerializableObject"/>s as XML. An object is an element named by its
    /// serialized class name, with its class path (namespace and name), id and generic type arguments as
    /// attributes; each [SerializableField] is a child element holding the value as text, the related object
    /// or the list items. An object met again on its own path (a back relation) is written by class and id only.
    /// </summary>
    public class DukeXmlSerializer : IDukeSerializableObjectSerializer
    {
        private const string ClassAttribute = "class";
        private const string IdAttribute = "id";
        private const string TypeArgumentsAttribute = "typeArguments";
        private const string ItemElement = "item";
        /// <summary>
        /// Maps a class path to its resolved type. It is shared by all instances and threads and
        /// guarded by the lock in ResolveType. A class path that fails to resolve is never stored,
        /// so it is searched again on every attempt.
        /// </summary>
        private static readonly Dictionary<string, Type> Types = new Dictionary<string, Type>();

        public void Serialize(IDukeSerializableObject serializableObject, TextWriter serialized)
        {
            var settings = new XmlWriterSettings { OmitXmlDeclaration = true, ConformanceLevel = ConformanceLevel.Fragment };
            using (XmlWriter writer = XmlWriter.Create(serialized, settings))
            {
                ToElement(serializableObject, null, new List<object>()).WriteTo(writer);
            }
        }

        public IDukeSerializableObject Deserialize(TextReader serialized)
        {
            return ReadObject(XDocument.Load(serialized).Root);
        }

        public IList<IDukeSerializableObject> DeserializeList(TextReader serialized)
        {
            // Expects one root element whose children are the objects. A root-less run of
            // serialized elements first needs an enclosing root, such as the one
            // XmlEnclosingTextReader adds.
            return XDocument.Load(serialized).Root.Elements().Select(ReadObject).ToList();
        }

        #region Writing

        /// <summary>
        /// elementName is null for the root, and for a related object or list item whose field has
        /// no FieldName; in those cases the serialized class name names the element.
        /// </summary>
        private static XElement ToElement(IDukeSerializableObject value, string elementName, List<object> path)
        {
            Type type = value.GetType();
            var element = new XElement(XmlConvert.EncodeLocalName(elementName ?? SerializedName(type)), new XAttribute(ClassAttribute, ClassPath(type)));
            if (value.Id.HasValue)
            {
                // Format D gives 32 hex digits with hyphens. A null id writes no attribute, and
                // reading then sets Id to null.
                element.Add(new XAttribute(IdAttribute, value.Id.Value.ToString("D")));
            }
            if (type.IsGenericType)
            {
                var generic = value as IGenericSerializable;
                IList<string> arguments = generic != null ? generic.GetSerializeGenericTypeArguments() : null;
                // Arguments from IGenericSerializable are used only when every one is non-empty.
                // Otherwise each runtime type argument's class path is used, joined by commas,
                // which ReadObject splits again.
                if (arguments == null || arguments.Any(string.IsNullOrEmpty))
                {
                    arguments = type.GetGenericArguments().Select(ClassPath).ToList();
                }
                element.Add(new XAttribute(TypeArgumentsAttribute, string.Join(",", arguments)));
            }
            // The path holds only this object's ancestors. A back relation to one of them is
            // written as class, id and type arguments with no fields, which ends the cycle.
            // Reading such a stub makes a separate instance with only its id set.
            if (path.Any(o => ReferenceEquals(o, value)))
            {
                return element;
            }
            path.Add(value);
            foreach (FieldInfo field in SerializableFields(type))
            {
                object fieldValue = field.GetValue(value);
                // Null fields write no element. On reading, a missing element leaves the field at
                // whatever the constructor or initializer gave it.
                if (fieldValue != null)
                {
                    var fieldElement = new XElement(XmlConvert.EncodeLocalName(field.GetCustomAttribute<SerializableFieldAttribute>().Name ?? field.Name));
                    var itemName = field.GetCustomAttribute<FieldNameAttribute>();
                    WriteValue(fieldElement, fieldValue, itemName != null ? itemName.Value : null, path);
                    element.Add(fieldElement);
                }
            }
            // Popping on the way out keeps siblings off the path, so one object reached by two
            // separate branches is written in full in both.
            path.RemoveAt(path.Count - 1);
            return element;
        }

        private static void WriteValue(XElement target, object value, string itemName, List<object> path)
        {
            var serializable = value as IDukeSerializableObject;
            if (serializable != null)
            {
                target.Add(ToElement(serializable, itemName, path));
            }
            else if (value is IEnumerable && !(value is string))
            {
                // Serializable items become full object elements. Other non-null items become text
                // elements named item, or named by FieldName. Null items are left out and so are
                // not read back.
                foreach (object item in (IEnumerable)value)
                {
                    if (item is IDukeSerializableObject)
                    {
                        target.Add(ToElement((IDukeSerializableObject)item, itemName, path));
                    }
                    else if (item != null)
                    {
                        target.Add(new XElement(itemName ?? ItemElement, ToText(item)));
                    }
                }
            }
            else
            {
                target.Value = ToText(value);
            }
        }

        private static string ToText(object value)
        {
            // A DateTime? field's value arrives boxed as a plain DateTime, so this branch covers
            // nullable dates too. Round-trip kind keeps Utc, Local or Unspecified through
            // FromText.
            if (value is DateTime) return XmlConvert.ToString((DateTime)value, XmlDateTimeSerializationMode.RoundtripKind);
            if (value is bool) return XmlConvert.ToString((bool)value);
            if (value is Uri) return ((Uri)value).OriginalString;
            if (value is CultureInfo) return ((CultureInfo)value).Name;
            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Reading

        private static IDukeSerializableObject ReadObject(XElement element)
        {
            XAttribute classAttribute = element.Attribute(ClassAttribute);
            // Without a class attribute, the element name is taken as the class path, which
            // ResolveType can match by serialized name alone.
            Type type = ResolveType(classAttribute != null ? classAttribute.Value : XmlConvert.DecodeName(element.Name.LocalName));
            XAttribute typeArguments = element.Attribute(TypeArgumentsAttribute);
            // A generic class path resolves to the open definition, because ClassPath drops the
            // arity suffix. It is closed here with the resolved typeArguments: class path N.Foo
            // with typeArguments N.Bar becomes Foo<Bar>.
            if (type.IsGenericTypeDefinition)
            {
                type = type.MakeGenericType(typeArguments.Value.Split(',').Select(ResolveType).ToArray());
            }
            // Passing true lets protected or private parameterless constructors run. The Id set
            // next replaces any id the constructor made.
            var value = (IDukeSerializableObject)Activator.CreateInstance(type, true);
            XAttribute id = element.Attribute(IdAttribute);
            value.Id = id != null ? Guid.Parse(id.Value) : (Guid?)null;
            foreach (FieldInfo field in SerializableFields(type))
            {
                XElement fieldElement = element.Element(XmlConvert.EncodeLocalName(field.GetCustomAttribute<SerializableFieldAttribute>().Name ?? field.Name));
                if (fieldElement != null)
                {
                    // The current value is passed in so that a list created by an initializer is
                    // reused rather than replaced.
                    field.SetValue(value, ReadValue(fieldElement, field.FieldType, field.GetValue(value)));
                }
            }
            return value;
        }

        private static object ReadValue(XElement element, Type type, object existing)
        {
            if (typeof(IDukeSerializableObject).IsAssignableFrom(type))
            {
                XElement child = element.Elements().FirstOrDefault();
                return child != null ? ReadObject(child) : null;
            }
            if (type != typeof(string) && typeof(IEnumerable).IsAssignableFrom(type))
            {
                Type itemType = type.IsArray ? type.GetElementType() : (type.IsGenericType ? type.GetGenericArguments()[0] : typeof(object));
                var list = existing as IList;
                if (list == null || list.IsFixedSize)
                {
                    // A new list is made when the field holds none, or holds a fixed-size one such
                    // as an array. Fields typed IList, ICollection or IEnumerable get an
                    // ArrayList; a field typed IList<X> gets a List<X>.
                    list = type.IsAssignableFrom(typeof(ArrayList)) ? new ArrayList() : (IList)Activator.CreateInstance(typeof(List<>).MakeGenericType(itemType));
                }
                list.Clear();
                foreach (XElement item in element.Elements())
                {
                    // A class attribute marks an object even when the item type is object, so
                    // untyped lists such as IList still read their objects back.
                    list.Add(item.Attribute(ClassAttribute) != null || typeof(IDukeSerializableObject).IsAssignableFrom(itemType)
                        ? ReadObject(item)
                        : FromText(item.Value, itemType));
                }
                return list;
            }
            return FromText(element.Value, type);
        }

        private static object FromText(string text, Type type)
        {
            // Nullable types are unwrapped first: for int?, the text 42 gives a boxed 42 that
            // SetValue accepts.
            type = Nullable.GetUnderlyingType(type) ?? type;
            if (type == typeof(string) || type == typeof(object)) return text;
            if (type == typeof(DateTime)) return XmlConvert.ToDateTime(text, XmlDateTimeSerializationMode.RoundtripKind);
            if (type == typeof(bool)) return XmlConvert.ToBoolean(text);
            if (type == typeof(Guid)) return Guid.Parse(text);
            if (type == typeof(Uri)) return new Uri(text, UriKind.RelativeOrAbsolute);
            if (type == typeof(CultureInfo)) return CultureInfo.GetCultureInfo(text);
            if (type.IsEnum) return Enum.Parse(type, text, true);
            return Convert.ChangeType(text, type, CultureInfo.InvariantCulture);
        }

        #endregion

        #region Types and fields

        private static IEnumerable<FieldInfo> SerializableFields(Type type)
        {
            // The stack yields the most basic type first, so base fields come before derived ones.
            // Using DeclaredOnly at each level is what reaches private fields of base classes,
            // which GetFields on the derived type would not return.
            var hierarchy = new Stack<Type>();
            for (Type t = type; t != null && t != typeof(object); t = t.BaseType)
            {
                hierarchy.Push(t);
            }
            return hierarchy.SelectMany(t => t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
                .Where(f => f.IsDefined(typeof(SerializableFieldAttribute), false));
        }

        private static string SerializedName(Type type)
        {
            var attribute = type.GetCustomAttribute<SerializableClassAttribute>(false);
            if (attribute != null && attribute.Name != null)
            {
                return attribute.Name;
            }
            int arity = type.Name.IndexOf('`');
            return arity < 0 ? type.Name : type.Name.Substring(0, arity);
        }

        private static string ClassPath(Type type)
        {
            return type.Namespace + "." + SerializedName(type);
        }

        /// <summary>
        /// Finds a serializable type by class path, or by its name alone when only one type has it.
        /// </summary>
        private static Type ResolveType(string classPath)
        {
            lock (Types)
            {
                Type type;
                if (!Types.TryGetValue(classPath, out type))
                {
                    Type[] candidates = AppDomain.CurrentDomain.GetAssemblies().SelectMany(LoadableTypes)
                        .Where(t => typeof(IDukeSerializableObject).IsAssignableFrom(t) && !t.IsInterface).ToArray();
                    // An exact class path match wins. Failing that, the last segment is matched
                    // against serialized names and accepted only when exactly one candidate has
                    // it. For a bare name with no dot, LastIndexOf gives -1, so the whole string
                    // is used.
                    type = candidates.FirstOrDefault(t => ClassPath(t) == classPath);
                    if (type == null)
                    {
                        Type[] byName = candidates.Where(t => SerializedName(t) == classPath.Substring(classPath.LastIndexOf('.') + 1)).ToArray();
                        type = byName.Length == 1 ? byName[0] : null;
                    }
                    if (type == null)
                    {
                        throw new SerializationException("Unknown serialized class: " + classPath);
                    }
                    Types[classPath] = type;
                }
                return type;
            }
        }

        private static IEnumerable<Type> LoadableTypes(Assembly assembly)
        {
            try
            {
                return assembly.GetTypes();
            }
            catch (ReflectionTypeLoadException e)
            {
                // Keeps the types that did load, so one broken assembly does not stop resolution.
                return e.Types.Where(t => t != null);
            }
        }

        #endregion
    }
}
