/*
 * Pool of paths: hands out one that is not playing, creates one when all are busy, and advances
 * all of them on each update.
 */
using System.Collections.Generic;
using System.Linq;

namespace org.ElvoMex.Core.Path
{
    public class PathCollection
    {
        private readonly List<CPath> _paths = new();

        public CPath GetFreePath(bool loop = false)
        {
            // A path with no steps counts as free, so a path handed out but not yet given steps
            // can be handed out again.
            var path = _paths.FirstOrDefault(p => !p.IsPlaying);
            if (path == null)
            {
                path = CPath.Create();
                _paths.Add(path);
            }

            path.Loop = loop;
            return path;
        }

        public void UpdatePaths(float time)
        {
            // Iterates over a copy, so updates may request new paths.
            foreach (var path in _paths.ToList())
            {
                path.DoUpdate(time);
            }
        }
    }
}
