using System.Collections.Generic;

namespace ValviRio.KingsBird.UI
{
    /// <summary>
    /// Assigns a new value and tells whether it changed (the engine's UI keeps its own copy internal).
    /// </summary>
    internal static class SetPropertyUtility
    {
        public static bool SetStruct<T>(ref T current, T value) where T : struct
        {
            if (EqualityComparer<T>.Default.Equals(current, value))
                return false;
            current = value;
            return true;
        }

        public static bool SetClass<T>(ref T current, T value) where T : class
        {
            if ((current == null && value == null) || (current != null && current.Equals(value)))
                return false;
            current = value;
            return true;
        }
    }
}
