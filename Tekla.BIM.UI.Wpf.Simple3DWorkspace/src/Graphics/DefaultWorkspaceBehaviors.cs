/*
 * A single shared behavior list that is always empty. Every mutator does nothing, and lookups
 * always report absence: Contains is false, IndexOf is -1, Count is 0, and enumeration yields
 * nothing. The private constructor leaves Instance as the only object. IsReadOnly still reports
 * false, so a caller that checks it before adding gets no error, but the item is not kept.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using Tekla.Common.Geometry;

namespace Tekla.BIM.UI.Wpf.Simple3DWorkspace.Graphics
{
    internal class DefaultWorkspaceBehaviors : IWorkspaceBehaviors
    {
        public static readonly DefaultWorkspaceBehaviors Instance = new DefaultWorkspaceBehaviors();

        private DefaultWorkspaceBehaviors() {}

        #region IList<IBehavior> implementation

        public void Clear() {}

        public void Add(IBehavior item) {}

        public void Insert(int index, IBehavior item) {}

        public bool Remove(IBehavior item)
        {
            return false;
        }

        public void RemoveAt(int index) {}

        public bool Contains(IBehavior item)
        {
            return false;
        }

        public int IndexOf(IBehavior item)
        {
            return -1;
        }

        public void CopyTo(IBehavior[] array, int arrayIndex) {}

        public IEnumerator<IBehavior> GetEnumerator()
        {
            yield break;
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        public IBehavior this[int index]
        {
            // With zero items every index is out of range, so the getter always throws and the
            // setter ignores the value.
            get { throw new IndexOutOfRangeException(); }
            set { }
        }

        public int Count
        {
            get { return 0; }
        }

        public bool IsReadOnly { get { return false; } }

        #endregion
    }
}
