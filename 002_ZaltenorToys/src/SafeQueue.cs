using System;
using System.Collections;
using System.Collections.Generic;

namespace Zaltenor.Toys
{
    /// <summary>A thread safe queue of items.</summary>
    ///
    /// <typeparam name="T"> Type of the value.</typeparam>
    public class SafeQueue<T> : ICollection<T>
    {
        /// <summary>Gets the number of items.</summary>
        ///
        /// <value>An int.</value>
        public int Count
        {
            get
            {
                lock (_lock)
                {
                    return _items.Count;
                }
            }
        }
        /// <summary>Gets a value indicating whether this object is read only.</summary>
        ///
        /// <value>true if this object is read only, false if not.</value>
        public bool IsReadOnly
        {
            get { return false; }
        }
        /// <summary>Adds an item to 'item'.</summary>
        ///
        /// <param name="item">The item.</param>
        public void Add(T item)
        {
            lock (_lock)
            {
                _items.Add(item);
                // Signalled inside the lock so a consumer woken here always finds the new item.
                _event.Set();
            }
        }
        /// <summary>Clears this object to its blank/initial state.</summary>
        ///
        public void Clear()
        {
            lock (_lock)
            {
                _items.Clear();
            }
        }
        /// <summary>Searches for the first contains.</summary>
        ///
        /// <param name="item">The item.</param>
        ///
        /// <returns>true if it succeeds, false if it fails.</returns>
        public bool Contains(T item)
        {
            lock (_lock)
            {
                return _items.Contains(item);
            }
        }
        /// <summary>Copies the to.</summary>
        ///
        /// <param name="array">The array.</param>
        /// <param name="arrayIndex">Zero-based index of the array.</param>
        public void CopyTo(T[] array, int arrayIndex)
        {
            lock (_lock)
            {
                _items.CopyTo(array, arrayIndex);
            }
        }
        /// <summary>Removes the given item.</summary>
        ///
        /// <param name="item">The item.</param>
        ///
        /// <returns>true if it succeeds, false if it fails.</returns>
        public bool Remove(T item)
        {
            lock (_lock)
            {
                return _items.Remove(item);
            }
        }
        List<T> _items = new List<T>();
        object _lock = new object();
        System.Threading.AutoResetEvent _event = new System.Threading.AutoResetEvent(false);

        public IEnumerator<T> GetEnumerator()
        {
            lock (_lock)
            {
                // Enumerates a copy, so callers may iterate while other threads change the queue.
                return new List<T>(_items).GetEnumerator();
            }
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return GetEnumerator();
        }

        /// <summary>
        /// Moves every queued item into the target and empties the queue under one lock, so no item
        /// added meanwhile is lost or taken twice.
        /// </summary>
        public void Pop(ICollection<T> to)
        {
            lock (_lock)
            {
                foreach (T t in _items)
                {
                    to.Add(t);
                }
                _items.Clear();
            }
        }
        /// <summary>
        /// Blocks until an Add since the last wait; the auto-reset event releases one waiter per
        /// signal, and several Adds before a wait collapse into one signal.
        /// </summary>
        public bool Wait()
        {
            return _event.WaitOne();
        }
        /// <summary>
        /// Returns false on timeout; the queue may still hold items left by an earlier Pop-less
        /// wake-up.
        /// </summary>
        public bool Wait(int milliseconds)
        {
            return _event.WaitOne(milliseconds);
        }
    }
}
