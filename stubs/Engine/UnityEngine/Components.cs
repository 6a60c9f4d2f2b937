// Stand-in for Unity's ParticleSystem, CanvasGroup, Animator, AnimationCurve and ScriptableObject: they keep the state that the code sets and render nothing.
using System;
using System.Linq;

namespace UnityEngine
{
    public class ParticleSystem : Component
    {
        public bool isPlaying { get; private set; }

        public void Play() => isPlaying = true;

        public void Stop() => isPlaying = false;

        /// <summary>
        /// Does nothing in this stub, while Unity's Clear removes every live particle.
        /// </summary>
        public void Clear()
        {
        }
    }

    public class CanvasGroup : Component
    {
        public float alpha { get; set; } = 1f;
    }

    public class Animator : Behaviour
    {
        public int currentStateHash { get; private set; }

        public void Play(int stateNameHash) => currentStateHash = stateNameHash;

        public static int StringToHash(string name) => name.Aggregate(17, (hash, c) => hash * 31 + c);
    }

    public class ScriptableObject : Object
    {
    }

    public struct Keyframe
    {
        public float time;
        public float value;

        public Keyframe(float time, float value)
        {
            this.time = time;
            this.value = value;
        }
    }

    [Serializable]
    public class AnimationCurve
    {
        private readonly Keyframe[] _keys;

        public AnimationCurve() : this(Array.Empty<Keyframe>())
        {
        }

        public AnimationCurve(params Keyframe[] keys)
        {
            _keys = keys.OrderBy(k => k.time).ToArray();
        }

        /// <summary>
        /// Interpolates linearly between neighbouring keys, whereas Unity follows the keys'
        /// tangents, so values between keys can differ.
        /// </summary>
        public float Evaluate(float time)
        {
            if (_keys.Length == 0)
            {
                return 0f;
            }

            var next = Array.FindIndex(_keys, k => k.time >= time);
            if (next <= 0)
            {
                return next == 0 ? _keys[0].value : _keys[^1].value;
            }

            var from = _keys[next - 1];
            var to = _keys[next];
            return Mathf.Lerp(from.value, to.value, (time - from.time) / (to.time - from.time));
        }
    }
}
