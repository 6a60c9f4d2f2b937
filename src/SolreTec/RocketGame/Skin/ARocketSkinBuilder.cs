/*
 * Abstract Unity component that rocket skin builders extend to set up and apply skin parameters.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SolreTec.RocketGame.Skin
{
    public abstract class ARocketSkinBuilder : MonoBehaviour, ISkinBuilder
    {
        public abstract void Initialize();

        public abstract void UpdateSkin(IList<int> skinParams);
    }
}
