using System;

namespace Dorsavia.Types
{
    /// <summary>
    /// <p>Interface for objects including identifier of the object.</p>
    /// </summary>
    public interface IDukeSerializableObject
    {

        /// <summary>
        /// Nullable, so an object can exist without an identifier; null means no identifier has
        /// been assigned yet.
        /// </summary>
        Guid? Id
        {
            get;
            set;
        }

        /// <summary>
        /// Links this object to the object that contains it; the property is settable, so callers
        /// can re-parent an object.
        /// </summary>
        IDukeSerializableObject ParentObject
        {
            get;
            set;
        }

    }

    /// <summary>
    /// <p>Interface for the objects that are generic objects.</p>
    /// </summary>
    public interface IGenericSerializable
    {

        /// <summary>
        /// <p>Returns the generic type arguments of this object.</p>
        /// </summary>
        /// <returns>The generic type arguments</returns>
        System.Collections.Generic.IList<string> GetSerializeGenericTypeArguments();
    }

}
