/*
 * Spawns a queue of particles, each flying in a straight line from one point to another and then
 * destroyed.
 */
using org.ElvoMex.Core;
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace SolreTec.Common.Tools.Particles
{
    public class ParticlesQueueFlyController : MonoBehaviourPath
    {
        [SerializeField]
        private Transform _particlePrefab;

        /// <summary>
        /// Each of count particles gets its own path. Particle i first waits i * interval, so with
        /// interval 0.1 the third one starts at 0.2 and then moves over time seconds.
        /// </summary>
        public void CollectAnimated(Vector3 from, Vector3 to, Transform parent, float time, int count, float interval)
        {
            for (var i = 0; i < count; i++)
            {
                // Declared inside the loop, so each path's closures capture their own particle.
                Transform particle = null;
                CreateNewPath()
                    .Wait(i * interval)
                    .Action(() =>
                    {
                        particle = Instantiate(_particlePrefab, parent);
                        particle.gameObject.SetActive(true);
                        particle.position = from;
                    })
                    .EasingLinear(time, 0f, 1f, progress => particle.position = Vector3.Lerp(from, to, progress))
                    .Action(() => Destroy(particle.gameObject));
            }
        }
    }
}
