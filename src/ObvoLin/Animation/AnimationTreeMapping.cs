using Spine.Unity;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace ObvoLin.Animation
{
    /// <summary>
    /// Maps animation IDs in an animation tree to actual Spine animations. Assign to a binding behaviour to have it animate the actor.
    /// </summary>
    /// <remarks>
    /// This system processes the animation states in a tree into actual animation playback in Spine using 
    /// this mapping to determine the actual Spine animations to play. See its usage in <see cref="DialogActorAnimationBinding"/>.
    /// </remarks>
    [CreateAssetMenu(menuName = "ObvoLin/Animation/AnimationTreeMapping")]
    public class AnimationTreeMapping : ScriptableObject
    {
        /// <summary>
        /// Named so the property drawers can find this field by reflection.
        /// </summary>
        [SerializeField]
        AnimationTree _tree;
        /// <summary>
        /// Mapping from animation IDs to Spine animation names.
        /// </summary>
        [Serializable]
        public class MappedAnimation
        {
            [TreeAnimationProperty(dataField = "_tree")]
            public int AnimationRef;
            [SpineAnimation(dataField = "_skeletonData")]
            public string SpineAnimation;
            public Spine.Animation animation { get; private set; }

            public void Init(Spine.SkeletonData d)
            {
                animation = d.FindAnimation(SpineAnimation);
            }
        }

        /// <summary>
        /// Mapping from audio IDs to FMOD events.
        /// </summary>
        [Serializable]
        public class MappedAudio
        {
            [TreeAudioProperty(dataField = "_tree")]
            public int AudioRef;
            public FMODUnity.EventReference Event;

        }
        [SerializeField]
        private SkeletonDataAsset _skeletonData;

        [SerializeField]
        private List<MappedAnimation> _animations;
        [NonSerialized]
        private Dictionary<int, MappedAnimation> _animationMap = new Dictionary<int, MappedAnimation>();

        [SerializeField]
        private List<MappedAudio> _audio;
        [NonSerialized]
        private Dictionary<int, MappedAudio> _audioMap = new Dictionary<int, MappedAudio>();

        [Serializable]
        public struct LayerMapping
        {
            [TreeLayerProperty(dataField = "_tree")]
            public int Layer;
            public int Track;
        }
        [SerializeField]
        private List<LayerMapping> _layers;
        [NonSerialized]
        private Dictionary<int, int> _layersMap = new Dictionary<int, int>();

        [SerializeField]
        DirectionalSkin _baseSkin;
        [SerializeField]
        List<ClothingSlotDefault> _defaultClothing;
        [SerializeField]
        List<ClothingDefinition> _clothingDefinitions;

        public AnimationTree tree => _tree;
        public DirectionalSkin baseSkin => _baseSkin;
        public List<ClothingSlotDefault> defaultClothing => _defaultClothing;

        /// <summary>
        /// Builds the lookup dictionaries at load. A duplicate AnimationRef, AudioRef or Layer
        /// makes Dictionary.Add throw, and the rest of the build is skipped.
        /// </summary>
        private void OnEnable()
        {
            // Without skeleton data, nothing is built, so every lookup returns its miss value.
            if (!_skeletonData) return;
            var spineData = _skeletonData.GetSkeletonData(true);
            _animationMap.Clear();
            for (int i = 0; i < _animations.Count; i++)
            {
                _animations[i].Init(spineData);
                _animationMap.Add(_animations[i].AnimationRef, _animations[i]);
            }

            _audioMap.Clear();
            for (int i = 0; i < _audio.Count; i++)
            {

                _audioMap.Add(_audio[i].AudioRef, _audio[i]);
            }

            if (_baseSkin) _baseSkin.Init();
            for (int i = 0; i < _defaultClothing.Count; i++)
            {
                if (_defaultClothing[i].Skin) _defaultClothing[i].Skin.Init();
            }
            for (int i = 0; i < _clothingDefinitions.Count; i++)
            {
                _clothingDefinitions[i].Skin.Init();
            }

            _layersMap.Clear();
            for (int i = 0; i < _layers.Count; i++)
            {

                _layersMap.Add(_layers[i].Layer, _layers[i].Track);
            }
        }

        private bool HasMap(int id) => _animations.Find(item => item.AnimationRef == id) != null;
        private bool HasAudioMap(int id) => _audio.Find(item => item.AudioRef == id) != null;

        /// <summary>
        /// Gets a Spine animation by the ID in an animation tree.
        /// </summary>
        public Spine.Animation GetAnimation(int animRef)
        {
            MappedAnimation match = null;
            _animationMap.TryGetValue(animRef, out match);
            return match != null ? match.animation : null;
        }

        /// <summary>
        /// Gets an animation ID by the Spine animation.
        /// </summary>
        public int GetAnimationRef(Spine.Animation anim)
        {
            MappedAnimation match = null;
            // A linear search by reference; the first mapping that resolves to this animation
            // wins, and -1 means no match.
            match = _animations.Find(item => item.animation == anim);
            return match != null ? match.AnimationRef : -1;
        }

        /// <summary>
        /// Gets an audio mapping by the ID in an animation tree.
        /// </summary>
        public MappedAudio GetAudio(int audioRef)
        {
            MappedAudio match = null;
            _audioMap.TryGetValue(audioRef, out match);
            return match;
        }

        public bool TryGetClothingDef(int itemID, out ClothingDefinition d)
        {
            for (int i = 0; i < _clothingDefinitions.Count; i++)
            {
                if (_clothingDefinitions[i].Item.ItemID == itemID)
                {
                    d = _clothingDefinitions[i];
                    return true;
                }
            }
            // On a miss the out value is a new, empty definition rather than null.
            d = new ClothingDefinition();
            return false;
        }

        public bool TryGetDefaultClothingDef(int slotID, out DirectionalSkin d)
        {
            for (int i = 0; i < _defaultClothing.Count; i++)
            {
                if (_defaultClothing[i].Slot == slotID)
                {
                    d = _defaultClothing[i].Skin;
                    // A matching slot with no skin counts as a miss, and the search stops at the
                    // first match.
                    return d != null;
                }
            }
            d = null;
            return false;
        }

        /// <summary>
        /// An unmapped layer falls back to track 0, where it will override the base layer's track.
        /// </summary>
        public int GetLayerTrack(int layer)
        {
            int match = 0;
            if (_layersMap.TryGetValue(layer, out match)) return match;
            else return 0;
        }
    }
}
