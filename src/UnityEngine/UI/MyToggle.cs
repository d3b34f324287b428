using UnityEngine.Events;
using UnityEngine.EventSystems;

namespace UnityEngine.UI
{
    /// <summary>
    /// An on/off MySelectable: a submit flips it, its graphic shows while it is on, and each change is sent to
    /// onValueChanged. A force-disabled toggle can still be selected and moved through and keeps its state
    /// colours, but does not flip; setting forceDisabled redraws the state for subclasses that show it.
    /// </summary>
    public class MyToggle : MySelectable
    {
        public Graphic graphic;
        public UnityEvent<bool> onValueChanged = new UnityEvent<bool>();

        [SerializeField] private bool _isOn;
        [SerializeField] private bool _forceDisabled;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                    return;
                _isOn = value;
                ShowGraphic();
                onValueChanged.Invoke(_isOn);
            }
        }

        public bool forceDisabled
        {
            get { return _forceDisabled; }
            set
            {
                _forceDisabled = value;
                DoStateTransition(currentSelectionState, false);
            }
        }

        protected override void OnEnable()
        {
            base.OnEnable();
            ShowGraphic();
        }

        public override void OnSubmit(BaseEventData eventData)
        {
            if (!IsActive() || !IsInteractable() || _forceDisabled)
                return;
            isOn = !isOn;
        }

        private void ShowGraphic()
        {
            if (graphic != null)
                graphic.enabled = _isOn;
        }
    }
}
