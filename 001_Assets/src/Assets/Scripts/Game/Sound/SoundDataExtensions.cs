/*
 * Null-tolerant helpers: a null list becomes empty, a null reference dereferences to null, and a
 * list of references maps to its resolved targets, throwing if any is still unresolved.
 */
using System.Linq;

namespace Assets.Scripts.Game.Sound
{
    public static class SoundDataExtensions
    {
        public static ReadOnlyList<T> EmptyIfNull<T>(this ReadOnlyList<T> list)
        {
            return list ?? new ReadOnlyList<T>(new T[0]);
        }

        public static T Dereference<T>(this SoundData.Reference<T> reference) where T : SoundData.Document
        {
            return reference == null ? null : reference.Target;
        }

        public static ReadOnlyList<T> Dereference<T>(this ReadOnlyList<SoundData.Reference<T>> references) where T : SoundData.Document
        {
            return new ReadOnlyList<T>(references.EmptyIfNull().Select(reference => reference.Target));
        }
    }
}
