// Stand-in for the Unity engine (UnityEngine.UI.Toggle): a UI check box; calls onValueChanged's listeners
// when isOn changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Toggle : Selectable
    {
        public ToggleEvent onValueChanged = new ToggleEvent();
        private bool _isOn;

        public bool isOn
        {
            get { return _isOn; }
            set
            {
                if (_isOn == value)
                {
                    return;
                }
                _isOn = value;
                onValueChanged.Invoke(value);
            }
        }

        public class ToggleEvent : UnityEvent<bool>
        {
        }
    }
}
