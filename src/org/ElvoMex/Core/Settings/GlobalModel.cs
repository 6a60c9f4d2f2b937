/*
 * Static holder of its own process-wide model, separate from Model.Instance, exposing only its
 * event manager and typed reads.
 */
using org.ElvoMex.Core.Model;

namespace org.ElvoMex.Core.Settings
{
    public static class GlobalModel
    {
        private static readonly DynamicModel _model = new();

        public static EventManager EventManager => _model.EventManager;

        public static T Get<T>(string key, T defaultValue)
        {
            return _model.Get(key, defaultValue);
        }
    }
}
