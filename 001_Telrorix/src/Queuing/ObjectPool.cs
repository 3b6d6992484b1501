using System;
using Telrorix.MFile;

namespace Queuing
{
    /// <summary>
    /// Ring-buffer pool of fixed capacity. Removing an item clears its slot and raises
    /// ObjectBeDiscarded.
    /// </summary>
    internal class ObjectPool<T>
    {
        object locker = new object();

        T[] items;

        int count;

        int head;

        CbGeneric<T> objectBeDiscarded;

        public event CbGeneric<T> ObjectBeDiscarded
        {
            add
            {
                objectBeDiscarded += value;
            }
            remove
            {
                objectBeDiscarded -= value;
            }
        }

        int capacity;
        int spareCount;

        /// <summary>
        /// Capacity must be positive, because Peek takes an index modulo items.Length.
        /// </summary>
        public ObjectPool(int capacity)
        {
            this.capacity = capacity;
            items = new T[this.capacity];
        }

        public int Count()
        {
            return count;
        }

        public int Capacity()
        {
            return capacity;
        }

        public int Version()
        {
            return 0;
        }

        public bool IsEmpty()
        {
            return count == 0;
        }

        /// <summary>
        /// A full pool first removes its oldest item, which raises ObjectBeDiscarded.
        /// </summary>
        public void Push(T obj)
        {
            lock (locker)
            {
                if (count == capacity)
                {
                    Peek();
                }
                items[(head + count + 1 + spareCount) % items.Length] = obj;
                count++;
            }
        }

        public T Pop()
        {
            T o;
            if (TryGet(out o))
            {
                return o;
            }
            // An empty pool gives default(T), which for a value type looks the same as a stored
            // default.
            return default(T);
        }

        public bool TryGet(out T o)
        {
            // This first check runs without the lock, so an empty pool returns quickly.
            if (count == 0)
            {
                o = default(T); return false;
            }
            else
            {
                lock (locker)
                {
                    // Count is checked again under the lock, because another thread may have taken
                    // the last item after the first check.
                    if (count == 0)//MultiThread, DOUBLE_CHECK
                    {
                        o = default(T); return false;
                    }
                    else
                    {
                        // Peek removes the item from the pool. It does not just look at it.
                        o = Peek();
                        return true;
                    }
                }
            }
        }
        public T Peek()
        {
            // Head moves forward before the read. For example, head 3, spareCount 0 and length 4
            // give head 4 and slot 0.
            head++;
            count--;
            int i = (head + spareCount) % items.Length;

            T obj = items[i];
            // The slot is cleared so the pool no longer references the object it handed out.
            items[i] = default(T);

            if (objectBeDiscarded != null)
                objectBeDiscarded(obj);

            return obj;
        }
        public void Clear()
        {
            lock (locker)
            {
                while (count > 0)
                {
                    Peek();
                }
            }
        }
        /// <summary>
        /// The items stay in order; when there are more than the new capacity, the oldest are
        /// removed.
        /// </summary>
        public void Resize(int size)
        {
            lock (locker)
            {
                while (count > size)
                {
                    Peek();
                }
                T[] resized = new T[size];
                for (int i = 0; i < count; i++)
                {
                    resized[i] = items[(head + 1 + i + spareCount) % items.Length];
                }
                items = resized;
                capacity = size;
                head = -1;
                spareCount = 0;
            }
        }
        public override string ToString()
        {
            return null;
        }
    }
}
