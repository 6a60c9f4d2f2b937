/*
 * Marks an animation as playing for a fixed duration on its path; Play restarts the timer and Stop
 * ends it.
 */
using org.ElvoMex.Core;
using UnityEngine;

namespace org.ElvoMex.Tools.Anims.AnimCore
{
    public class AxAnim : MonoBehaviourPath
    {
        [SerializeField]
        private float _duration = 0.5f;

        public bool IsPlaying => Path.IsPlaying;

        public void Play()
        {
            Path.StopPath();
            Path.Wait(_duration);
        }

        public void Stop()
        {
            Path.StopPath();
        }
    }
}
