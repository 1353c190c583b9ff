/*
 * Base for sound data documents. After loading, SetReadOnly sets a flag that ThrowIfReadOnly
 * checks for subclasses before any change. The static helpers give value equality and hashing that
 * compare ReadOnlyList fields by content.
 */
using System;
using System.Collections.Generic;
using System.Linq;

public partial class SoundData
{
    public abstract class Document
    {
        protected bool isReadOnly;

        protected internal virtual void SetReadOnly()
        {
            this.isReadOnly = true;
        }

        protected void ThrowIfReadOnly()
        {
            if (this.isReadOnly) throw new InvalidOperationException("The " + GetType().Name + " document is read-only.");
        }

        protected static bool AreEquals<T>(T first, T second)
        {
            return EqualityComparer<T>.Default.Equals(first, second);
        }

        protected static bool AreEquals<T>(ReadOnlyList<T> first, ReadOnlyList<T> second)
        {
            // Two null lists are equal and a single null list is not; otherwise items are compared
            // in order.
            return first == null || second == null ? first == second : first.SequenceEqual(second);
        }

        protected static int GetHashCodeFor<T>(T value)
        {
            return value == null ? 0 : value.GetHashCode();
        }

        protected static int GetHashCodeFor<T>(ReadOnlyList<T> list)
        {
            unchecked
            {
                var hash = 0;
                foreach (var item in list ?? new ReadOnlyList<T>(new T[0]))
                {
                    // Order matters here: when items hash to themselves, [1,2] hashes to 33 and
                    // [2,1] to 63, while a null list hashes like an empty one, to 0.
                    hash = hash * 31 + GetHashCodeFor(item);
                }
                return hash;
            }
        }
    }
}
