/*
 * Null-checked IDictionary extensions for upserting, adding to integer counts and lazily creating
 * default-constructed values.
 */
using System;
using System.Collections.Generic;

public static class DictionaryExtend
{
    public static void AddOrUpdate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key, TValue value)
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException("dictionary");
        }

        dictionary[key] = value;
    }

    public static void AddOrIncrement<TKey>(this IDictionary<TKey, int> dictionary, TKey key, int value)
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException("dictionary");
        }

        int current;
        // A missing key leaves current at 0, so adding 5 to an absent key stores 5, and adding 5
        // again makes it 10.
        dictionary.TryGetValue(key, out current);
        dictionary[key] = current + value;
    }

    public static TValue GetValueOrCreate<TKey, TValue>(this IDictionary<TKey, TValue> dictionary, TKey key) where TValue : new()
    {
        if (dictionary == null)
        {
            throw new ArgumentNullException("dictionary");
        }

        TValue value;
        // The new value is stored before it is returned, so later calls get the same instance.
        if (!dictionary.TryGetValue(key, out value))
        {
            value = new TValue();
            dictionary[key] = value;
        }
        return value;
    }
}
