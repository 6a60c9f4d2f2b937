/*
 * Gives a particle system a path that calls a callback after a fixed duration.
 */
using System;
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Piggy.Tools
{
    public class ParticleSystemPathAdapter : MonoBehaviourPath
    {
        [SerializeField]
        private ParticleSystem _particleSystem;
        [SerializeField]
        private float _duration = 1f;

        public ParticleSystem ParticleSystem => _particleSystem;

        public CPath PlayAndSetOnStop(Action onStop)
        {
            // Stopping first runs any earlier onStop right away and drops its wait; only the new
            // callback waits for the new duration.
            Path.StopPath();
            return Path.Wait(_duration).Stop(onStop);
        }
    }
}
