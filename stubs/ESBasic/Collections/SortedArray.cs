// Stand-in: the helper library's type, written here from what this repository's callers need.
using System.Collections.Generic;

namespace ESBasic.Collections
{
    /// <summary>
    /// Values kept in key order; a key appears at most once.
    /// </summary>
    internal class SortedArray<TKey, TValue>
    {
        private SortedList<TKey, TValue> list = new SortedList<TKey, TValue>();

        public bool ContainsKey(TKey key)
        {
            return this.list.ContainsKey(key);
        }

        public void Add(TKey key, TValue value)
        {
            this.list.Add(key, value);
        }

        public TValue this[TKey key]
        {
            get { return this.list[key]; }
        }
    }

    /// <summary>
    /// A sorted set of values held in an array-backed list.
    /// </summary>
    internal class SortedArray<T>
    {
        private List<T> list = new List<T>();

        public bool Contains(T value)
        {
            return this.list.BinarySearch(value) >= 0;
        }

        /// <summary>
        /// Adding a value already present does nothing.
        /// </summary>
        public void Add(T value)
        {
            int index = this.list.BinarySearch(value);
            if (index < 0)
            {
                this.list.Insert(~index, value);
            }
        }

        public void Clear()
        {
            this.list.Clear();
        }
    }
}
