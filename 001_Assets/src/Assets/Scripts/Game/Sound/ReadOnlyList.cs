/*
 * Immutable list that copies its source into an array at construction, so later changes to the
 * source do not show through. An out-of-range index throws just as the array does, and ToString
 * prints the items in brackets.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;

public sealed class ReadOnlyList<T> : IReadOnlyList<T>
{
    private readonly T[] items;

    public ReadOnlyList(IEnumerable<T> items)
    {
        if (items == null) throw new ArgumentNullException("items");
        this.items = items.ToArray();
    }

    public int Count
    {
        get { return this.items.Length; }
    }

    public T this[int index]
    {
        get { return this.items[index]; }
    }

    public IEnumerator<T> GetEnumerator()
    {
        return ((IEnumerable<T>)this.items).GetEnumerator();
    }

    IEnumerator IEnumerable.GetEnumerator()
    {
        return this.GetEnumerator();
    }

    public override string ToString()
    {
        return "[" + string.Join(", ", this.items) + "]";
    }
}
