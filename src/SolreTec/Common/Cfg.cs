/*
 * Exposes Unity's persistent data path as the folder for saved path info.
 */
using UnityEngine;

namespace SolreTec.Common
{
    public static class Cfg
    {
        public static string PathInfoFolder => Application.persistentDataPath;
    }
}
