/*
 * Keeps a UI Image's override sprite in step with the controller in use for one input action. On
 * enable it subscribes once to InputWrapper.OnControllerTypeChanged and refreshes at once, and
 * every later change event refreshes it again. OnDestroy removes the handler. Without overrides
 * the sprite comes from InputButtonMapping for the action. With overrides it comes from the first
 * entry whose controller ID matches the current mapping.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace ObvoLin.Input
{
	public class InputActionIcon : MonoBehaviour
    {
        /// <summary>
        /// Set on the first subscription so re-enabling does not attach ControllerChanged twice;
        /// the handler stays attached while disabled and is removed only in OnDestroy.
        /// </summary>
        bool _eventAdded = false;

        [SerializeField][InputButtonProperty]
        private int         _action;
        [SerializeField]
        private Image       _icon;
        [SerializeField]
        private bool        _overrideIcons;
        [SerializeField]
        private OverrideIcon[] _overrides;

        [Serializable]
        public struct OverrideIcon
        {
            [InputControllerProperty]
            public int Controller;
            public Sprite Icon;
        }


        void Awake()
        {

        }

        void AddEvent()
        {
            if (_eventAdded)
                return;
            InputWrapper.OnControllerTypeChanged += ControllerChanged;
            _eventAdded = true;
        }

        void OnDestroy()
        {
            InputWrapper.OnControllerTypeChanged -= ControllerChanged;
        }

        void OnEnable()
        {
            AddEvent();
            // Refreshes at once so the icon matches the current mapping without waiting for the
            // next change event.
            ControllerChanged();
        }

        void ControllerChanged()
        {
            if (!_overrideIcons)
            {
                // Null when the action ID is unknown, since GetSpriteForAction passes a missing
                // VisualDef through as null.
                _icon.overrideSprite = InputButtonMapping.GetSpriteForAction(_action);
            }
            else
            {
                int map = InputButtonMapping.GetControllerMapping();
                bool hit = false;
                // Linear scan in which the first entry whose controller ID equals the current
                // mapping wins, so duplicate IDs are shadowed.
                for (int i = 0; i < _overrides.Length; i ++)
                {
                    if (_overrides[i].Controller == map)
                    {
                        _icon.overrideSprite = _overrides[i].Icon;
                        hit = true;
                        break;
                    }
                }
                // With no matching entry the override sprite is cleared, so the Image falls back
                // to its own sprite rather than keeping the previous controller's icon.
                if (!hit)
                    _icon.overrideSprite = null;
            }
        }
    }
}
