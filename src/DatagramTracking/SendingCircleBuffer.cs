using ESBasic;

namespace DatagramTracking
{
    /// <summary>
    /// Sent objects kept by ascending ID in a ring of fixed capacity (slot = ID % capacity) until
    /// acknowledged. Thread-safe.
    /// </summary>
    internal class SendingCircleBuffer<T> where T : class
    {
        private T[] items;
        private ulong[] ids;
        private ulong lowest;   // no buffered ID is below this
        private ulong highest;  // the highest ID added, meaningful while Count > 0
        private int count = 0;

        /// <summary>
        /// Raised when Add finds the buffer full; the object is then not added.
        /// </summary>
        public event CbGeneric SessionResetted;

        public SendingCircleBuffer(int capacity, ulong firstID)
        {
            this.items = new T[capacity];
            this.ids = new ulong[capacity];
            this.lowest = firstID;
        }

        public int Count
        {
            get { return this.count; }
        }

        public void Add(ulong id, T obj)
        {
            bool full;
            lock (this.items)
            {
                int slot = this.SlotOf(id);
                full = this.items[slot] != null || (this.count > 0 && id >= this.MinID() + (ulong)this.items.Length);
                if (!full)
                {
                    this.items[slot] = obj;
                    this.ids[slot] = id;
                    this.highest = this.count == 0 || id > this.highest ? id : this.highest;
                    this.lowest = this.count == 0 || id < this.lowest ? id : this.lowest;
                    this.count++;
                }
            }

            if (full && this.SessionResetted != null)
            {
                this.SessionResetted();
            }
        }

        /// <summary>
        /// The object buffered under id, or null.
        /// </summary>
        public T Peek(ulong id)
        {
            lock (this.items)
            {
                int slot = this.SlotOf(id);
                return this.items[slot] != null && this.ids[slot] == id ? this.items[slot] : null;
            }
        }

        /// <summary>
        /// Removes every ID up to and including id.
        /// </summary>
        public void RemoveSmaller(ulong id)
        {
            lock (this.items)
            {
                this.RemoveRange(this.lowest, id);
                if (id >= this.lowest)
                {
                    this.lowest = id == ulong.MaxValue ? id : id + 1;
                }
            }
        }

        /// <summary>
        /// Removes every ID from first to last, both included.
        /// </summary>
        public void RemoveBetween(ulong first, ulong last)
        {
            lock (this.items)
            {
                this.RemoveRange(first, last);
            }
        }

        /// <summary>
        /// The object with the lowest buffered ID, or null when empty.
        /// </summary>
        public T GetMinObject()
        {
            lock (this.items)
            {
                return this.count == 0 ? null : this.items[this.SlotOf(this.MinID())];
            }
        }

        /// <summary>
        /// True when the span from the lowest buffered ID to the highest, plus newCount more,
        /// would pass the capacity.
        /// </summary>
        public bool GapIsFull(int newCount)
        {
            lock (this.items)
            {
                ulong span = this.count == 0 ? 0 : this.highest - this.MinID() + 1;
                return span + (ulong)newCount > (ulong)this.items.Length;
            }
        }

        private int SlotOf(ulong id)
        {
            return (int)(id % (ulong)this.items.Length);
        }

        /// <summary>
        /// Moves lowest up to the lowest buffered ID and returns it; only called while Count > 0.
        /// </summary>
        private ulong MinID()
        {
            while (this.Peek(this.lowest) == null)
            {
                this.lowest++;
            }

            return this.lowest;
        }

        private void RemoveRange(ulong first, ulong last)
        {
            if (this.count == 0)
            {
                return;
            }

            ulong from = first < this.lowest ? this.lowest : first;
            ulong to = last > this.highest ? this.highest : last;
            for (ulong id = from; id <= to; id++)
            {
                int slot = this.SlotOf(id);
                if (this.items[slot] != null && this.ids[slot] == id)
                {
                    this.items[slot] = null;
                    this.count--;
                }
            }
        }
    }
}
