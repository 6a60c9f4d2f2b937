// Stand-in for UnityEngine.JsonUtility: real JSON through System.Text.Json, public fields included as Unity serializes them.
using System.Text.Json;

namespace UnityEngine
{
    public static class JsonUtility
    {
        private static readonly JsonSerializerOptions _options = new() { IncludeFields = true };

        /// <summary>
        /// Public properties with setters are read too, unlike Unity's JsonUtility, which reads
        /// only fields.
        /// </summary>
        public static T FromJson<T>(string json) => JsonSerializer.Deserialize<T>(json, _options);
    }
}
