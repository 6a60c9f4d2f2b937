/*
 * Looks up a format string by key in the embedded translations.json, which is read into a
 * dictionary on the first call, and fills its placeholders from args; an unknown key returns
 * itself, unformatted.
 */
using System.Collections.Generic;
using System.Text.Json;

namespace org.ElvoMex.Core.Translation
{
    public static class Text
    {
        private static Dictionary<string, string> _translations;

        public static string Get(string key, params object[] args)
        {
            if (_translations == null)
            {
                using var stream = typeof(Text).Assembly.GetManifestResourceStream("translations.json");
                _translations = JsonSerializer.Deserialize<Dictionary<string, string>>(stream);
            }

            return _translations.TryGetValue(key, out var text) ? string.Format(text, args) : key;
        }
    }
}
