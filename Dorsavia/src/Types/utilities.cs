using System;

namespace Dorsavia.Types
{
	#region Utility attributes

	/// <summary>
	/// Attribute that is used to mark a class as serializeable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Class, AllowMultiple = false)]
	public sealed class SerializableClassAttribute : Attribute
	{
		/// <summary>
		/// Stays null with the parameterless constructor, and the serializer then has no explicit
		/// name to use.
		/// </summary>
		private String _name;

		/// <summary>
		/// Creates a <see cref="SerializableClassAttribute"/> without specifying
		/// an explicit name.;
		/// </summary>
		public SerializableClassAttribute() {}

		/// <summary>
		/// Creates a <see cref="SerializableClassAttribute"/> with a specified name.
		/// </summary>
		/// <param name="name"/></param>
		public SerializableClassAttribute(string name)
		{
			// Only one marker per class is allowed, so this name is the only explicit name the
			// class can have.
			this._name = name;
		}

		/// <summary>
		/// Gets the name of the serializable class.
		/// </summary>
		public String Name
		{
			get { return _name; }
		}
	}

	/// <summary>
	/// Attribute that is used to mark a field as serializeable.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class SerializableFieldAttribute : Attribute
	{
		private String _name;
		private int _length;
		private SerializableFieldRelation _relation;

		/// <summary>
		/// Creates a <see cref="SerializableFieldAttribute"/> without specifying
		/// any explicit properties..;
		/// </summary>
		public SerializableFieldAttribute() {}

		/// <summary>
		/// Creates a <see cref="SerializableFieldAttribute"/> with a specified name.
		/// <param name="name"/></param>
		/// </summary>
		public SerializableFieldAttribute(string name) : this(name, -1, SerializableFieldRelation.None) { }

		/// <summary>
		/// Creates a <see cref="SerializableFieldAttribute"/> with a specified name
		/// and length.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="length">A length associated with the field.
		/// This is a hint to the serializer that can be used to assign an upper limit
		/// to the length of the field. E. g. in case of a string this could mean that only
		/// the first "length" characters are serialized (if position based serialization
		/// is used instead of tag based serialization) or a length attribute could be added
		/// to the corresponding element (if tag based serialization is used).</param>
		public SerializableFieldAttribute(string name, int length) : this(name, length, SerializableFieldRelation.None) { }

		/// <summary>
		/// Creates a <see cref="SerializableFieldAttribute"/> with a specified name
		/// and relation.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="relation"/></param>
		public SerializableFieldAttribute(string name, SerializableFieldRelation relation) : this(name, -1, relation) { }

		/// <summary>
		/// Creates a <see cref="SerializableFieldAttribute"/> with a specified name,
		/// length and relation.
		/// </summary>
		/// <param name="name"></param>
		/// <param name="length">A length associated with the field.
		/// This is a hint to the serializer that can be used to assign an upper limit
		/// to the length of the field. E. g. in case of a string this could mean that only
		/// the first "length" characters are serialized (if position based serialization
		/// is used instead of tag based serialization) or a length attribute could be added
		/// to the corresponding element (if tag based serialization is used).</param>
		/// <param name="relation"/></param>
		public SerializableFieldAttribute(string name, int length, SerializableFieldRelation relation)
		{
			this._name = name;
			// -1, passed by the shorter constructors, means no length hint.
			this._length = length;
			// SerializableFieldRelation.None is the default when no relation is given.
			this._relation = relation;
		}

		/// <summary>
		/// Gets the name of the serializable field.
		/// </summary>
		public String Name
		{
			get { return _name; }
		}

		/// <summary>
		/// Gets the length associated with the field.
		/// This is a hint to the serializer that can be used to assign an upper limit
		/// to the length of the field. E. g. in case of a string this could mean that only
		/// the first "length" characters are serialized (if position based serialization
		/// is used instead of tag based serialization) or a length attribute could be added
		/// to the corresponding element (if tag based serialization is used).
		/// </summary>
		public int Length
		{
			get { return _length; }
		}

		/// <summary>
		/// Gets the relation of the serializable field.
		/// </summary>
		public SerializableFieldRelation Relation
		{
			get { return _relation; }
		}
	}

	/// <summary>
	/// Attribute that is used to give a common field name to a set of serialized fields.
	/// Can be used e. g. to name list items.
	/// </summary>
	[AttributeUsage(AttributeTargets.Field, AllowMultiple = false)]
	public sealed class FieldNameAttribute : Attribute
	{
		private String _value;

		/// <summary>
		/// Creates a <see cref="FieldNameAttribute"/>.;
		/// </summary>
		/// <param name="value">Field name value</param>
		public FieldNameAttribute(string value)
		{
			// Gives one shared element name for several serialized fields, for example the items
			// of a list.
			this._value = value;
		}

		/// <summary>
		/// Gets the field name value.
		/// </summary>
		public String Value
		{
			get { return _value; }
		}
	}

	#endregion
}
