/*
 * Helpers that format money values and return altered copies of Color and Vector2.
 */
using System.Globalization;
using UnityEngine;

namespace org.ElvoMex.Core.Utils
{
    public static class GameUtils
    {
        public static string FormatValue(long value)
        {
            var model = Settings.Model.Instance;
            // Values are in hundredths: 12345 with the default format gives 123.45, always with a
            // dot because of the invariant culture.
            var text = (value / 100m).ToString(model.Get("ValueFormat", "0.00"), CultureInfo.InvariantCulture);
            var currency = model.Get("Currency", "");
            // The currency is appended after a space only when it is set.
            return string.IsNullOrEmpty(currency) ? text : text + " " + currency;
        }

        public static Color SetA(this Color color, float a)
        {
            // Color and Vector2 are structs, so these helpers change and return a copy.
            color.a = a;
            return color;
        }

        public static Vector2 SetX(this Vector2 vector, float x)
        {
            vector.x = x;
            return vector;
        }
    }
}
