/*
 * Serializable pairs that link a rocket component type to the UI images showing it or to its
 * sprites, indexed by skin.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGame.Skin
{
    public enum ComponentType
    {
        Body,
        Wings,
        Window,
        Nozzle
    }

    [Serializable]
    public class RocketElements
    {
        public ComponentType Type;
        public Image[] Images;
    }

    [Serializable]
    public class RocketElementSprites
    {
        public ComponentType Type;
        public Sprite[] Sprites;
    }
}
