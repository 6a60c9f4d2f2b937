// Stand-in for UnityEngine's static helpers: Mathf, Random, Time, Debug and Application (its URL and data folder come from settings).
using System;

namespace UnityEngine
{
    public static class Mathf
    {
        public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);

        public static float Clamp01(float value) => Math.Clamp(value, 0f, 1f);

        public static float Lerp(float a, float b, float t) => a + (b - a) * Clamp01(t);

        public static float Min(float a, float b) => Math.Min(a, b);
    }

    public static class Random
    {
        private static readonly System.Random _random = new();

        /// <summary>
        /// The result never reaches max here, while Unity's float Range can return max.
        /// </summary>
        public static float Range(float min, float max) => min + (float)_random.NextDouble() * (max - min);

        public static int Range(int min, int max) => max <= min ? min : _random.Next(min, max);
    }

    public static class Time
    {
        public static float time { get; internal set; }

        public static float deltaTime { get; internal set; }

        public static float unscaledDeltaTime { get; internal set; }
    }

    public static class Debug
    {
        public static void Log(object message) => Console.WriteLine(message);

        public static void LogError(object message) => Console.Error.WriteLine("Error: " + message);
    }

    public static class Application
    {
        /// <summary>
        /// Unity's absoluteURL and persistentDataPath are read-only; here both can be set and start
        /// from environment variables.
        /// </summary>
        public static string absoluteURL { get; set; } = Environment.GetEnvironmentVariable("ABSOLUTE_URL") ?? "";

        public static string persistentDataPath { get; set; } = Environment.GetEnvironmentVariable("PERSISTENT_DATA_PATH") ?? Environment.CurrentDirectory;
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SerializeField : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class SpaceAttribute : Attribute
    {
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class HeaderAttribute : Attribute
    {
        public HeaderAttribute(string header)
        {
        }
    }

    [AttributeUsage(AttributeTargets.Field)]
    public class RangeAttribute : Attribute
    {
        public RangeAttribute(float min, float max)
        {
        }
    }
}
