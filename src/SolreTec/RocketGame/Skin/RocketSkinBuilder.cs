/*
 * Applies a skin to a rocket built from groups of images, one group per component type. Initialize
 * runs once and maps each component's integer type to its images, and UpdateSkin reads that map,
 * so it has to come after Initialize. Skin parameters are positional: entry i is the sprite index
 * for component type i. A value of -1 means the default sprite for required components and hidden
 * images for the rest. A null or empty list applies the default index to types 0 through one less
 * than the number of mapped components.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.UI;

namespace SolreTec.RocketGame.Skin
{
    public class RocketSkinBuilder : ARocketSkinBuilder, IDisposable
    {
        [SerializeField]
        private int _defaultSkinIndeces;
        [SerializeField]
        private List<RocketElements> _rocketElements;
        [SerializeField]
        private List<ComponentType> _requiredElements;

        [SerializeField]
        private RocketComponentsData _skinComponentsData;

        [Space]
        [SerializeField]
        protected ParticleSystem[] _fires;
        
        private Dictionary<int, Image[]> _rocketElementsMap;

        private bool _isInited;

        protected float _speed;

        /// <summary>
        /// Repeated calls return early, so the component data and the map are set up once.
        /// </summary>
        public override void Initialize()
        {
            if (_isInited)
            {
                return;
            }
            
            _isInited = true;
			
            if (_skinComponentsData)
            {
                _skinComponentsData.Initialize();
            }
            GenerateComponentsMap();
        }
        
        public override void UpdateSkin(IList<int> skinParams)
        {
            if (skinParams == null || skinParams.Count == 0)
            {
                SetDefaultSkin();
                return;
            }

            // Both counts bound the loop: with 4 mapped components and 6 parameters, only
            // parameters 0 to 3 are applied, and SetSkin skips any type absent from the map.
            for (int i = 0; i < _rocketElementsMap.Count && i < skinParams.Count; i++)
            {
                SetSkin(i, skinParams[i]);
            }
        }

        private void SetDefaultSkin()
        {
            if (!_skinComponentsData)
            {
                return;
            }
			
            for (int i = 0; i < _rocketElementsMap.Count; i++)
            {
                ApplySkin(i, _defaultSkinIndeces);
            }
        }

        private void SetSkin(int elementType, int indexRocketElementSkin)
        {
            if (!_rocketElementsMap.ContainsKey(elementType))
            {
                return;
            }

            if (indexRocketElementSkin == -1)
            {
                SetDefaultOrDisabledSkin(elementType);
            }
            else
            {
                ApplySkin(elementType, indexRocketElementSkin);
            }
        }

        private void SetDefaultOrDisabledSkin(int elementType)
        {
            if (!_rocketElementsMap.ContainsKey(elementType))
            {
                return;
            }
			
            // A component listed in _requiredElements never disappears, because -1 falls back to
            // _defaultSkinIndeces instead of disabling its images.
            if (ChekRequiredElement(elementType))
            {
                ApplySkin(elementType, _defaultSkinIndeces);
            }
            else
            {
                DisableImages(elementType);
            }
        }

        private bool ChekRequiredElement(int indexElement)
        {
            return _requiredElements.Any(element => (int)element == indexElement);
        }

        private void DisableImages(int elementType)
        {
            if (!_rocketElementsMap.ContainsKey(elementType))
            {
                return;
            }

            foreach (Image rocketElementImage in _rocketElementsMap[elementType])
            {
                // Disabled images also drop their sprite, and ApplySkin re-enables them once it
                // finds a sprite.
                rocketElementImage.enabled = false;
                rocketElementImage.sprite = null;
            }
        }

        private void ApplySkin(int elementType, int indexRocketElementSkin)
        {
            if (!_rocketElementsMap.ContainsKey(elementType))
            {
                return;
            }

            // With no component data, or no entry for this type, the images keep whatever sprite
            // they already had.
            if (!_skinComponentsData || !_skinComponentsData.ContainsKey(elementType))
            {
                return;
            }

            foreach (Image rocketElementImage in _rocketElementsMap[elementType])
            {
                rocketElementImage.sprite = _skinComponentsData.GetSpriteElement(elementType, indexRocketElementSkin);
                // An image is shown only when the lookup returned a sprite, and SetNativeSize then
                // resizes it to that sprite.
                rocketElementImage.enabled = rocketElementImage.sprite != null;
                rocketElementImage.SetNativeSize();
            }
        }
        
        private void GenerateComponentsMap()
        {
            _rocketElementsMap = new Dictionary<int, Image[]>();

            foreach (var rocketElement in _rocketElements)
            {
                // Component types must be unique, because Dictionary.Add throws on a repeated key.
                _rocketElementsMap.Add((int)rocketElement.Type, rocketElement.Images);
            }
        }

        public void Dispose()
        {
            // Dispose destroys the whole GameObject.
            Destroy(gameObject);
        }
    }
}
