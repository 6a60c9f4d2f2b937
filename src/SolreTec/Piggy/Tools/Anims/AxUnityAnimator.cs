/*
 * Drives an Animator through states queued on its path: each state is played, then waited on for
 * its duration before the next starts. Play drops the queued states first. PlaySequence appends,
 * so new states wait behind those already queued.
 */
using System;
using org.ElvoMex.Core;
using UnityEngine;

namespace SolreTec.Piggy.Tools.Anims
{
    public class AxUnityAnimator : MonoBehaviourPath
    {
        [SerializeField]
        private Animator _animator;

        public bool IsPathPlaying => Path.IsPlaying;

        public int CurrentAnimationHash { get; private set; }

        public AxUnityAnimator Play(AnimationStateData state)
        {
            Path.StopPath();
            return PlaySequence(state);
        }

        public AxUnityAnimator PlaySequence(params AnimationStateData[] states)
        {
            foreach (var state in states)
            {
                Path.Action(() =>
                {
                    // Set when the step runs, not when it is queued, so it names the state
                    // actually playing.
                    CurrentAnimationHash = state.AnimationHash;
                    _animator.Play(state.AnimationHash);
                }).Wait(state.Duration);
            }

            return this;
        }

        public AxUnityAnimator InsertActionToPath(Action action)
        {
            Path.Action(action);
            return this;
        }

        public void ResetThis()
        {
            Path.StopPath();
            // Zero marks that no state is current.
            CurrentAnimationHash = 0;
        }
    }
}
