/*
 * Extension that builds a SortedList from a sequence, keyed by a selector.
 */
using System;
using System.Collections.Generic;

namespace Evrino.MadDogs.Utils
{
	public static class EnumerableExtensions
	{
		public static SortedList<TKey, T> ToSortedList<T, TKey>(this IEnumerable<T> source, Func<T, TKey> keySelector)
		{
			if (source == null) throw new ArgumentNullException("source");
			if (keySelector == null) throw new ArgumentNullException("keySelector");

			var list = new SortedList<TKey, T>();
			// SortedList.Add throws on a repeated or null key, so keys must be unique and
			// non-null; items stay ordered by the key type's default comparer.
			foreach (var item in source)
				list.Add(keySelector(item), item);
			return list;
		}
	}
}
