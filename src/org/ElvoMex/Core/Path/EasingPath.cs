/*
 * Extension methods that add a timed step; the step passes its progress through an easing curve
 * and maps the result onto a range between two bounds.
 */
using System;

namespace org.ElvoMex.Core.Path
{
    public static class EasingPath
    {
        public static CPath EasingLinear(this CPath path, float time, float from, float to, Action<float> update)
        {
            return Easing(path, time, from, to, update, t => t);
        }

        public static CPath EasingSineEaseIn(this CPath path, float time, float from, float to, Action<float> update)
        {
            // Sine-in starts slow: halfway gives 1 - cos(pi/4), about 0.29 of the range.
            return Easing(path, time, from, to, update, t => 1f - MathF.Cos(t * MathF.PI / 2f));
        }

        public static CPath EasingSineEaseOut(this CPath path, float time, float from, float to, Action<float> update)
        {
            // Sine-out starts fast: halfway gives sin(pi/4), about 0.71 of the range.
            return Easing(path, time, from, to, update, t => MathF.Sin(t * MathF.PI / 2f));
        }

        private static CPath Easing(CPath path, float time, float from, float to, Action<float> update, Func<float, float> ease)
        {
            // Linear easing from 10 to 20 at progress 0.5 passes 15 to update.
            return path.Add(time, t => update(from + (to - from) * ease(t)));
        }
    }
}
