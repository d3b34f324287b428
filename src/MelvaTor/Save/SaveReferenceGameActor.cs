using System;
using System.Collections.Generic;
using ObvoLin.Animation;
using UnityEngine;

namespace MelvaTor.Save
{
    /// <summary>
    /// Saved state shared by every GameActor that stands for the same actor: its state, facing,
    /// enabled and visible values, stored under this asset's GUID. Key layout: bool 0 enabled,
    /// bool 1 visible, int 0 actor state, int 1 facing direction.
    /// </summary>
    [CreateAssetMenu(menuName = "MelvaTor/Save/Save Reference Game Actor")]
    public class SaveReferenceGameActor : ScriptableObject, ISaveReference
    {
        [SerializeField]
        private SerializedGUID _GUID = new SerializedGUID();
        [SerializeField]
        private ResettableActorState _actorState = new ResettableActorState();
        [SerializeField]
        private ResettableFacingDirection _facingDirection = new ResettableFacingDirection();
        [SerializeField]
        private ResettableBool _enabled = new ResettableBool();
        [SerializeField]
        private ResettableBool _isVisible = new ResettableBool();

        [NonSerialized]
        private List<GameActor> _actors = new List<GameActor>();

        public SerializedGUID guid => _GUID;
        GameObject ISaveReference.gameObject => null;

        public ResettableActorState actorState => _actorState;
        public ResettableFacingDirection facingDirection => _facingDirection;
        public ResettableBool enabled => _enabled;
        public ResettableBool isVisible => _isVisible;

        private void OnEnable()
        {
            _GUID.AddGUID(this);
        }

        public void Register(GameActor a)
        {
            _actors.Remove(a);
            _actors.Add(a);
        }

        public void Unregister(GameActor a)
        {
            _actors.Remove(a);
        }

        /// <summary>
        /// Reads every value from the store it belongs to; a value never saved gets its initial
        /// value.
        /// </summary>
        public void Load()
        {
            _enabled.value = _enabled.ResetOnRewind ? this.GetBoolValue(0, _enabled.InitValue) : this.GetGlobalBoolValue(0, _enabled.InitValue);
            _isVisible.value = _isVisible.ResetOnRewind ? this.GetBoolValue(1, _isVisible.InitValue) : this.GetGlobalBoolValue(1, _isVisible.InitValue);
            _actorState.value = (GameActorState)(_actorState.ResetOnRewind ? this.GetIntValue(0, (int)_actorState.InitValue) : this.GetGlobalIntValue(0, (int)_actorState.InitValue));
            _facingDirection.value = (FacingDirection)(_facingDirection.ResetOnRewind ? this.GetIntValue(1, (int)_facingDirection.InitValue) : this.GetGlobalIntValue(1, (int)_facingDirection.InitValue));
        }

        public void SaveActorState(GameActorState s)
        {
            _actorState.value = s;
            this.SaveInt(_actorState.ResetOnRewind, 0, (int)s);
        }

        public void SaveFacingDirection(FacingDirection d)
        {
            _facingDirection.value = d;
            this.SaveInt(_facingDirection.ResetOnRewind, 1, (int)d);
        }

        /// <summary>
        /// Saves the value and makes every other registered actor (all of them when source is
        /// null) active or inactive to match.
        /// </summary>
        public void SaveEnabled(bool e, GameActor source)
        {
            _enabled.value = e;
            this.SaveBool(_enabled.ResetOnRewind, 0, e);
            GameActor[] actors = _actors.ToArray();
            for (int i = 0; i < actors.Length; i++)
            {
                if (actors[i] != source)
                    actors[i].SetActorActive(e, false);
            }
        }

        public void SaveVisible(bool v)
        {
            _isVisible.value = v;
            this.SaveBool(_isVisible.ResetOnRewind, 1, v);
        }

        /// <summary>
        /// Inspector entry: saves and applies to every registered actor.
        /// </summary>
        public void SetEnabled(bool e)
        {
            SaveEnabled(e, null);
        }

        /// <summary>
        /// Inspector entry: saves and applies to every registered actor.
        /// </summary>
        public void SetVisible(bool v)
        {
            SaveVisible(v);
            GameActor[] actors = _actors.ToArray();
            for (int i = 0; i < actors.Length; i++)
            {
                actors[i].SetActorVisible(v, false);
            }
        }
    }
}
