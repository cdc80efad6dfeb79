/*
 * Stores values keyed by Attachment in an open-addressing hash table with linear probing, and
 * compares keys by reference. The entries array stays null until the first Add, starts with one
 * slot and only ever doubles, so its length is always a power of two and Length - 1 works as a
 * bucket mask. Remove leaves a tombstone, so Get, which stops at the first empty slot, can still
 * reach keys placed further along a probe chain, and Add reuses such tombstones. Add and Remove
 * act on the struct instance they are called on, so it must be held in a mutable field.
 */
using System.Collections;
using System.Collections.Generic;
using System.Diagnostics;

namespace Tekla.BIM.Attachments
{
    public struct AttachedValues : IEnumerable<KeyValuePair<Attachment, object>>
    {
        /// <summary>
        /// Tombstone for removed slots, compared by reference only; it is never rehashed, because
        /// growth happens only when every slot holds a live key.
        /// </summary>
        private static readonly Attachment Removed = new Attachment(-1);

        private Entry[] entries;

        public void Add(Attachment attachment, object value)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            if (this.entries != null)
            {
                int length = this.entries.Length - 1;
                // Example: with 4 slots the mask is 3, so hash code 6 starts at bucket 2 and then
                // probes 3, 0 and 1.
                int bucketIndex = attachment.GetHashCode() & length;

                // Index of the first tombstone on the chain, or -1; it is used only when neither
                // the key nor an empty slot comes first.
                int firstFree = -1;
                int count;
                for (count = 0; count != this.entries.Length; count++)
                {
                    Attachment entryAttachment = this.entries[bucketIndex].Attachment;

                    // Overwrites an existing key found in the chain; otherwise reuses the first
                    // tombstoned slot seen before the first free slot, or that free slot.
                    if (entryAttachment == attachment || (entryAttachment == null && firstFree < 0))
                    {
                        this.entries[bucketIndex].Attachment = attachment;
                        this.entries[bucketIndex].Value = value;
                        return;
                    }

                    // An empty slot reached after a tombstone ends the search, since the key
                    // cannot lie beyond it; the tombstone is filled below.
                    if (entryAttachment == null)
                    {
                        break;
                    }

                    if (entryAttachment == Removed && firstFree < 0)
                    {
                        firstFree = bucketIndex;
                    }

                    bucketIndex = (bucketIndex + 1) & length;
                }

                if (firstFree >= 0)
                {
                    this.entries[firstFree].Attachment = attachment;
                    this.entries[firstFree].Value = value;
                    return;
                }

                // Reaching here means every slot held a live key other than this one, so the
                // rehash below never meets a null or Removed entry.
                Entry[] newEntries = new Entry[this.entries.Length << 1];
                int newLength = newEntries.Length - 1;

                for (count = 0; count != this.entries.Length; count++)
                {
                    // The doubled array is at most half full, so the empty-slot search always
                    // ends.
                    int newBucketIndex;

                    // Find the first empty entry.
                    for (newBucketIndex = this.entries[count].Attachment.GetHashCode() & newLength; newEntries[newBucketIndex].Attachment != null; newBucketIndex = (newBucketIndex + 1) & newLength) ;

                    newEntries[newBucketIndex] = this.entries[count];
                }
                
                this.entries = newEntries;

                length = this.entries.Length - 1;
                bucketIndex = attachment.GetHashCode() & length;

                while (this.entries[bucketIndex].Attachment != null)
                {
                    bucketIndex = (bucketIndex + 1) & length;
                }

                this.entries[bucketIndex].Attachment = attachment;
                this.entries[bucketIndex].Value = value;
            }
            else
            {
                // The next distinct key finds this single slot taken and doubles the array to 2.
                this.entries = new[] { new Entry { Attachment = attachment, Value = value } };
            }
        }

        public bool Remove(Attachment attachment)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            if (this.entries != null)
            {
                int length = this.entries.Length - 1;
                int bucketIndex = attachment.GetHashCode() & length;

                // Unlike Get, this scan does not stop at an empty slot; it visits every slot once.
                for (int i = 0; i < this.entries.Length; i++)
                {
                    if (this.entries[bucketIndex].Attachment == attachment)
                    {
                        // Writing Removed instead of null keeps later entries on the chain
                        // reachable by Get, and clearing Value drops the stored reference.
                        this.entries[bucketIndex].Attachment = Removed;
                        this.entries[bucketIndex].Value = null;
                        return true;
                    }

                    bucketIndex = (bucketIndex + 1) & length;
                }
            }

            return false;
        }

        public object Get(Attachment attachment, object defaultValue)
        {
            if (attachment == null)
            {
                throw new System.ArgumentNullException("attachment");
            }

            if (this.entries != null)
            {
                int length = this.entries.Length - 1;
                int bucketIndex = attachment.GetHashCode() & length;

                for (int i = 0; i < this.entries.Length; i++)
                {
                    if (this.entries[bucketIndex].Attachment == attachment)
                    {
                        // A stored null is returned as is, so callers can pass a sentinel default
                        // to tell a miss from a null value.
                        return this.entries[bucketIndex].Value;
                    }

                    // Empty entry indicates that the attachment does not exist in this structure.
                    if (this.entries[bucketIndex].Attachment == null)
                    {
                        break;
                    }

                    bucketIndex = (bucketIndex + 1) & length;
                }
            }

            return defaultValue;
        }

        public IEnumerator<KeyValuePair<Attachment, object>> GetEnumerator()
        {
            if (this.entries != null)
            {
                for (int i = 0; i < this.entries.Length; i++)
                {
                    if (this.entries[i].Attachment != null && this.entries[i].Attachment != Removed)
                    {
                        yield return new KeyValuePair<Attachment, object>(this.entries[i].Attachment, this.entries[i].Value);
                    }
                }
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }

        [DebuggerDisplay("{Attachment} : {Value}")]
        private struct Entry
        {
            public Attachment Attachment;
            public object Value;
        }
    }
}
