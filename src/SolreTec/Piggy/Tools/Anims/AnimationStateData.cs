/*
 * Pairs an Animator state, stored as its hashed name, with the time it plays before the next one.
 */
using UnityEngine;

namespace SolreTec.Piggy.Tools.Anims
{
    public class AnimationStateData
    {
        public int AnimationHash { get; }
        public float Duration { get; }

        public AnimationStateData(string name, float duration)
        {
            AnimationHash = Animator.StringToHash(name);
            Duration = duration;
        }
    }
}
