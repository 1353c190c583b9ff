/*
 * A set that keeps insertion order. The HashSet answers membership and rejects duplicates, while
 * the List holds the order used for enumeration. Both must change together, which Add and Remove
 * do.
 */
using System.Collections;
using System.Collections.Generic;

namespace Evrino.MadDogs.GameParameters
{
    public class OrderedSet<T> : IReadOnlyCollection<T>
    {
        private readonly List<T> items = new List<T>();
        private readonly HashSet<T> lookup = new HashSet<T>();

        public OrderedSet()
        {
        }

        /// <summary>
        /// Later duplicates are dropped, so the sequence a, b, a yields a then b.
        /// </summary>
        public OrderedSet(IEnumerable<T> items)
        {
            foreach (var item in items)
            {
                this.Add(item);
            }
        }

        public int Count
        {
            get { return this.items.Count; }
        }

        public bool Add(T item)
        {
            // A duplicate leaves both collections unchanged and returns false.
            if (!this.lookup.Add(item))
            {
                return false;
            }

            this.items.Add(item);
            return true;
        }

        public bool Remove(T item)
        {
            // Removal is linear in the list, and re-adding a removed item puts it at the end.
            return this.lookup.Remove(item) && this.items.Remove(item);
        }

        public bool Contains(T item)
        {
            return this.lookup.Contains(item);
        }

        public IEnumerator<T> GetEnumerator()
        {
            return this.items.GetEnumerator();
        }

        IEnumerator IEnumerable.GetEnumerator()
        {
            return this.GetEnumerator();
        }
    }
}
