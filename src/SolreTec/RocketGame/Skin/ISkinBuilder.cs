/*
 * Contract of two calls: Initialize, and UpdateSkin taking a list of integer parameters.
 */
using System.Collections.Generic;

namespace SolreTec.RocketGame.Skin
{
    public interface ISkinBuilder
    {
        void Initialize();

        void UpdateSkin(IList<int> skinParams);
    }
}
