/*
 * Attachment objects act as identity keys: equality is reference equality, and each hash code is
 * taken once from a shared counter, so attachments can key AttachedValues tables. Each attachment
 * also keeps per-ObjectType metadata in its own AttachedValues. OverrideMetadata stores that
 * metadata for one type, and GetMetadata resolves it by walking up the BaseType chain.
 */
using System;
using System.Threading;

namespace Tekla.BIM.Attachments
{
    public class Attachment : IEquatable<Attachment>
    {
        internal Attachment(int hashCode)
        {
            // NOTE: This constructor is for special cases only (like when making "impossible" hash codes).

            this.hashCode = hashCode;
        }

        protected Attachment(string name, Type ownerType)
        {
            if (name == null)
            {
                throw new System.ArgumentNullException("name");
            }

            if (ownerType == null)
            {
                throw new System.ArgumentNullException("ownerType");
            }

            this.Name = name;
            this.OwnerType = ownerType;

            // Interlocked keeps codes distinct across threads, and consecutive codes fall into
            // consecutive buckets under the power-of-two mask.
            this.hashCode = Interlocked.Increment(ref Attachment.generatedHashCode);
        }

        public string Name { get; private set; }

        public Type OwnerType { get; private set; }

        /// <summary>
        /// Attachment declares no == operator, so both Equals overloads compare references.
        /// </summary>
        public sealed override bool Equals(object other)
        {
            return this == other;
        }

        public bool Equals(Attachment other)
        {
            return this == other;
        }

        public sealed override int GetHashCode()
        {
            return this.hashCode;
        }

        public override string ToString()
        {
            return string.Format("{0}.{1}", this.OwnerType.Name, this.Name);
        }

        protected TMetadata GetMetadata<TMetadata>(ObjectType objectType, TMetadata defaultMetadata)
        {
            if (objectType == null)
            {
                throw new System.ArgumentNullException("objectType");
            }

            for (ObjectType currentObjectType = objectType; currentObjectType != null; currentObjectType = currentObjectType.BaseType)
            {
                // Passing the attachment itself as the default tells a miss apart from a stored
                // null. For example, metadata set only for System.Object is found once the class
                // and its intermediate base types miss.
                object metadata = this.objectTypeMetadata.Get(currentObjectType, this);
                if (metadata != this)
                {
                    return (TMetadata)metadata;
                }
            }

            return defaultMetadata;
        }

        protected void OverrideMetadata<TMetadata>(ObjectType objectType, TMetadata metadata, TMetadata defaultMetadata, Func<TMetadata, TMetadata, TMetadata> mergeMetadata = null)
        {
            if (objectType == null)
            {
                throw new System.ArgumentNullException("objectType");
            }

            if (mergeMetadata == null)
            {
                this.objectTypeMetadata.Add(objectType, metadata);
                return;
            }

            // The merge gets the value inherited through the base chain, or defaultMetadata, first
            // and the new metadata second; the result is stored for this type only.
            this.objectTypeMetadata.Add(objectType, mergeMetadata(this.GetMetadata(objectType, defaultMetadata), metadata));
        }

        private static int generatedHashCode;
        private readonly int hashCode;

        private AttachedValues objectTypeMetadata;
    }
}
