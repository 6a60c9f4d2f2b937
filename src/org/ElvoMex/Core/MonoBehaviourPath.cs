/*
 * Unity component that advances one settable path and a collection of paths every frame, passing
 * Time.deltaTime to both, while subclasses draw more paths from the collection through
 * CreateNewPath.
 */
using org.ElvoMex.Core.Path;
using UnityEngine;

namespace org.ElvoMex.Core
{
    public class MonoBehaviourPath : MonoBehaviour
    {
        public CPath Path
        {
            get => _path;
            set => _path = value;
        }

        private CPath _path = CPath.Create();
        private PathCollection _pathCollection = new PathCollection();


        protected virtual void Update()
        {
            this.UpdatePaths(Time.deltaTime);
        }

        protected CPath CreateNewPath(bool loop = false)
        {
            return _pathCollection.GetFreePath(loop);
        }

        private void UpdatePaths(float time)
        {
            // The null-conditional call means setting Path to null only skips it, and the
            // collection still updates.
            _path?.DoUpdate(time);
            _pathCollection.UpdatePaths(time);
        }
    }
}
