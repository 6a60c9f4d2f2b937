/*
 * Asset that maps each rocket component type to its skin sprites; Initialize must run before any
 * lookup.
 */
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace SolreTec.RocketGame.Skin
{
    public class RocketComponentsData : ScriptableObject
    {
        [SerializeField]
        private RocketElementSprites[] _components;

        private Dictionary<int, Sprite[]> _sprites;

        public void Initialize()
        {
            // ToDictionary throws if two entries share a type.
            _sprites = _components.ToDictionary(c => (int)c.Type, c => c.Sprites);
        }

        public bool ContainsKey(int elementType)
        {
            return _sprites.ContainsKey(elementType);
        }

        public Sprite GetSpriteElement(int elementType, int skinIndex)
        {
            var sprites = _sprites[elementType];
            // A skin index out of range gives null. An unknown type throws from the indexer, so
            // check ContainsKey first.
            return skinIndex >= 0 && skinIndex < sprites.Length ? sprites[skinIndex] : null;
        }
    }
}
