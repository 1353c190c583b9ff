/*
 * Indexes a list of templates by a key taken from each one, and keeps the list order in All for
 * enumeration. The constructor rejects duplicate keys at load time. Lookups come in three forms:
 * Get throws when the key is absent, Find returns null and Has returns a bool.
 */
using System;
using System.Collections.Generic;
using System.Collections.ObjectModel;
using System.IO;

namespace Evrino.MadDogs.GameParameters
{
    internal sealed class TemplateTable<TKey, T> where T : class
    {
        private readonly string kind;
        private readonly Dictionary<TKey, T> byKey = new Dictionary<TKey, T>();

        public TemplateTable(string kind, IList<T> templates, Func<T, TKey> key)
        {
            this.kind = kind;
            // ReadOnlyCollection wraps the given list rather than copying it, so later changes to
            // that list show up in All but never in byKey.
            this.All = new ReadOnlyCollection<T>(templates);
            foreach (var template in templates)
            {
                var templateKey = key(template);
                if (this.byKey.ContainsKey(templateKey))
                {
                    // Example: kind "Weapon" with two entries keyed "pistol" fails with "Weapon
                    // 'pistol' is defined twice."
                    throw new InvalidDataException(kind + " '" + templateKey + "' is defined twice.");
                }

                this.byKey.Add(templateKey, template);
            }
        }

        public ReadOnlyCollection<T> All { get; private set; }

        public T Get(TKey key)
        {
            T template;
            // For value-type keys this null test is always false; for reference keys it avoids
            // Dictionary's ArgumentNullException and reports the key as not found instead.
            if (key == null || !this.byKey.TryGetValue(key, out template))
            {
                throw new KeyNotFoundException(this.kind + " '" + key + "' is not found.");
            }

            return template;
        }

        public T Find(TKey key)
        {
            T template;
            return key != null && this.byKey.TryGetValue(key, out template) ? template : null;
        }

        public bool Has(TKey key)
        {
            return key != null && this.byKey.ContainsKey(key);
        }

        public IList<T> List(bool copy)
        {
            // A copy of true gives the caller a separate mutable List; false returns the shared
            // read-only wrapper.
            return copy ? (IList<T>)new List<T>(this.All) : this.All;
        }
    }
}
