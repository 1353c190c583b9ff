/*
 * Change-detecting setters: each assigns only when the new value differs and returns whether it
 * did, so callers can skip work when nothing changed.
 */
namespace UnityEngine.UI
{
    using Color32 = UnityEngine.Color32;

    internal static class UiSetPropertyUtility
    {
        public static bool SetColor(ref Color currentValue, Color newValue)
        {
            // Channels are compared exactly, so any difference counts as a change.
            if (currentValue.r == newValue.r && currentValue.g == newValue.g && currentValue.b == newValue.b && currentValue.a == newValue.a)
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetStruct<T>(ref T currentValue, T newValue) where T : struct
        {
            if (currentValue.Equals(newValue))
                return false;

            currentValue = newValue;
            return true;
        }

        public static bool SetClass<T>(ref T currentValue, T newValue) where T : class
        {
            // Both null counts as unchanged; null replaced by an object, or an object replaced by
            // one it does not equal, is assigned and returns true.
            if ((currentValue == null && newValue == null) || (currentValue != null && currentValue.Equals(newValue)))
                return false;

            currentValue = newValue;
            return true;
        }
    }
}
