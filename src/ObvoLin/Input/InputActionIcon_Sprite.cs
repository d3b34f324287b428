/*
 * Drives a SpriteGraphic's overrideSprite from the current controller for one input action, in the
 * same way as the Image-based icon. OnEnable subscribes once to
 * InputWrapper.OnControllerTypeChanged and refreshes immediately, and OnDestroy unsubscribes.
 * Without overrides the sprite comes from InputButtonMapping for the action. With overrides it
 * comes from the first entry that matches the current controller mapping.
 */
using UnityEngine;
using System;
using UnityEngine.UI;

namespace ObvoLin.Input
{
	public class InputActionIcon_Sprite : MonoBehaviour
    {
        /// <summary>
        /// Guards AddEvent so that each re-enable does not add the handler again; the handler stays
        /// subscribed while the component is disabled.
        /// </summary>
        bool _eventAdded = false;

        [SerializeField][InputButtonProperty]
        private int         _action;
        [SerializeField]
        private SpriteGraphic       _icon;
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
            // Refreshes immediately so a newly enabled icon shows the current controller's sprite.
            ControllerChanged();
        }

        void ControllerChanged()
        {
            if (!_overrideIcons)
            {
                // Null for an unknown action ID, because the mapping's lookup returns null in that
                // case.
                _icon.overrideSprite = InputButtonMapping.GetSpriteForAction(_action);
            }
            else
            {
                int map = InputButtonMapping.GetControllerMapping();
                bool hit = false;
                // The first override whose controller ID equals the current mapping is used, and
                // any later duplicates are ignored.
                for (int i = 0; i < _overrides.Length; i ++)
                {
                    if (_overrides[i].Controller == map)
                    {
                        _icon.overrideSprite = _overrides[i].Icon;
                        hit = true;
                        break;
                    }
                }
                // When nothing matches, the override sprite is set to null instead of keeping the
                // icon of the previous controller.
                if (!hit)
                    _icon.overrideSprite = null;
            }
        }
    }
}
