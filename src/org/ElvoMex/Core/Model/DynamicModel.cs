/*
 * Key-value store that raises an OnChanged event for a key through its event manager whenever that
 * key's value changes.
 */
using System.Collections.Generic;
using SolreTec.Common.Internal.Middleware;

namespace org.ElvoMex.Core.Model
{
    public class DynamicModel
    {
        private readonly Dictionary<string, object> _values = new();

        public EventManager EventManager { get; } = new();

        public T Get<T>(string key)
        {
            return Get(key, default(T));
        }

        public T Get<T>(string key, T defaultValue)
        {
            // A missing key or a value of another type gives defaultValue; for example, a boxed
            // int read as long returns the default.
            return _values.TryGetValue(key, out var value) && value is T result ? result : defaultValue;
        }

        public void Set(string key, object value)
        {
            // Equal values are skipped, so setting the same value twice raises only one event.
            if (_values.TryGetValue(key, out var oldValue) && Equals(oldValue, value))
            {
                return;
            }

            _values[key] = value;
            Refresh(key);
        }

        /// <summary>
        /// Raises the event even without a change; a key never set sends null.
        /// </summary>
        public void Refresh(string key)
        {
            EventManager.Invoke(Constants.OnChanged(key), _values.GetValueOrDefault(key));
        }
    }
}
