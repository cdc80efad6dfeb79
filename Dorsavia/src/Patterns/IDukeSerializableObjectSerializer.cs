using System.Collections.Generic;
using System.IO;
using Dorsavia.Types;

namespace Dorsavia.Patterns
{
    /// <summary>
    /// Interface for objects that serialize and deserialize <see cref="IDukeSerializableObject"/> instances.
    /// </summary>
    public interface IDukeSerializableObjectSerializer
    {
        /// <summary>
        /// Serializes the given object to the given writer.
        /// </summary>
        /// <param name="serializableObject">The object to serialize.</param>
        /// <param name="serialized">The writer to which the serialized object is written.</param>
        void Serialize(IDukeSerializableObject serializableObject, TextWriter serialized);

        /// <summary>
        /// Deserializes an object from the given reader.
        /// </summary>
        /// <param name="serialized">The reader of the serialized object.</param>
        /// <returns>The deserialized object.</returns>
        IDukeSerializableObject Deserialize(TextReader serialized);

        /// <summary>
        /// Deserializes a list of objects from the given reader.
        /// </summary>
        /// <param name="serialized">The reader of the serialized objects.</param>
        /// <returns>The deserialized objects.</returns>
        IList<IDukeSerializableObject> DeserializeList(TextReader serialized);
    }

    /// <summary>
    /// Interface for objects that hold validation results per field.
    /// </summary>
    public interface IFieldValidationResults
    {
        /// <summary>
        /// The validation results, keyed by field name.
        /// </summary>
        IDictionary<string, FieldValueValidationResultCollection> FieldValidationResults { get; }

        /// <summary>
        /// Tests if there are validation errors.
        /// </summary>
        /// <returns>True, if there are errors, otherwise false.</returns>
        bool HasErrors();
    }
}
