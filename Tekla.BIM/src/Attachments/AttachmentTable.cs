/*
 * Maps each object identifier to a row of attachment values, so any object can carry values for
 * any Attachment without fields of its own. Rows are created on the first Add and never deleted.
 * Get and Remove on an identifier with no row return the default or false. Enumeration flattens
 * every row into (identifier, attachment, value) tuples.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.BIM.Toolkit;

namespace Tekla.BIM.Attachments
{
    public sealed class AttachmentTable<TObjectIdentifier> : IEnumerable<Tuple<TObjectIdentifier, Attachment, object>>
    {
        /// <summary>
        /// Row is a class so the AttachedValues struct inside it changes in place; a struct stored
        /// directly as a dictionary value would come back as a copy, and Add or Remove would change
        /// only that copy.
        /// </summary>
        private sealed class Row
        {
            public AttachedValues AttachedValues;
        }
        
        private readonly Dictionary<TObjectIdentifier, Row> rows;

        public AttachmentTable()
        {
            this.rows = new Dictionary<TObjectIdentifier, Row>();
        }

        /// <summary>
        /// The comparer decides which identifiers share a row.
        /// </summary>
        public AttachmentTable(IEqualityComparer<TObjectIdentifier> objectIdentifierEqualityComparer)
        {
            if (objectIdentifierEqualityComparer == null)
            {
                throw new System.ArgumentNullException("objectIdentifierEqualityComparer");
            }

            this.rows = new Dictionary<TObjectIdentifier, Row>(objectIdentifierEqualityComparer);
        }

        public object Get(TObjectIdentifier objectIdentifier, Attachment attachment, object defaultValue)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            Row row = this.rows.GetValueOrDefault(objectIdentifier);
            if (row == null)
            {
                return defaultValue;
            }

            return row.AttachedValues.Get(attachment, defaultValue);
        }

        public void Add(TObjectIdentifier objectIdentifier, Attachment attachment, object value)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            // The factory runs only when the identifier has no row yet.
            Row row = this.rows.GetOrAdd(objectIdentifier, (TObjectIdentifier _) => new Row());

            row.AttachedValues.Add(attachment, value);
        }

        public bool Remove(TObjectIdentifier objectIdentifier, Attachment attachment)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            Row row = this.rows.GetValueOrDefault(objectIdentifier);
            if (row == null)
            {
                return false;
            }

            // A row emptied by this call stays in the dictionary.
            return row.AttachedValues.Remove(attachment);
        }

        /// <summary>
        /// Order follows the dictionary's order, then each row's slot order.
        /// </summary>
        public IEnumerator<Tuple<TObjectIdentifier, Attachment, object>> GetEnumerator()
        {
            foreach (var row in this.rows)
            {
                foreach (var entry in row.Value.AttachedValues)
                {
                    yield return Tuple.Create(row.Key, entry.Key, entry.Value);
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
