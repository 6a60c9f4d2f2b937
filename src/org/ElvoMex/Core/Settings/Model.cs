/*
 * Static shared model instance, read by Binder and GameUtils, with a shortcut for setting values.
 */
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.Settings
{
    public static class Model
    {
        public static DynamicModel Instance { get; } = new();

        public static void Set(string key, object value)
        {
            Instance.Set(key, value);
        }
    }
}
