/*
 * Gives each System.Type one cached ObjectType attachment, whose BaseType mirrors the type's base
 * class chain so metadata lookups can walk it.
 */
using System;
using System.Collections.Generic;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Attachments
{
    public sealed class ObjectType : Attachment
    {
        private static readonly Dictionary<Type, ObjectType> ObjectTypes = new Dictionary<Type, ObjectType>();

        private ObjectType(Type systemType)
            : base("ObjectType", systemType)
        {
            if (systemType.BaseType != null)
            {
                // Builds the base chain first; the nested call re-enters the lock on the same
                // thread, and the chain ends at a type with no base, such as System.Object.
                this.BaseType = FromSystemType(systemType.BaseType);
            }
        }

        public ObjectType BaseType { get; private set; }

        public static ObjectType FromSystemType(Type systemType)
        {
            if (systemType == null)
            {
                throw new System.ArgumentNullException("systemType");
            }

            lock (ObjectTypes)
            {
                return ObjectTypes.GetOrAdd(systemType, type => new ObjectType(type));
            }
        }
    }
}
