// Stand-in for the Unity engine (UnityEngine.UI.Slider): a UI slider; keeps its value within its range and
// calls onValueChanged's listeners when the value changes.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    [RequireComponent(typeof(RectTransform))]
    public class Slider : Selectable
    {
        private float _minValue;
        private float _maxValue = 1f;
        private float _value;
        private SliderEvent _onValueChanged = new SliderEvent();

        public float minValue
        {
            get { return _minValue; }
            set
            {
                _minValue = value;
                Set(_value);
            }
        }

        public float maxValue
        {
            get { return _maxValue; }
            set
            {
                _maxValue = value;
                Set(_value);
            }
        }

        public virtual float value
        {
            get { return _value; }
            set { Set(value); }
        }

        public SliderEvent onValueChanged
        {
            get { return _onValueChanged; }
            set { _onValueChanged = value; }
        }

        /// <summary>
        /// Only clamps to the range in this stub; Unity also rounds when wholeNumbers is set and
        /// updates the fill and handle, which this stub has no members for.
        /// </summary>
        private void Set(float input)
        {
            float newValue = Mathf.Clamp(input, _minValue, _maxValue);
            if (_value == newValue)
            {
                return;
            }
            _value = newValue;
            _onValueChanged.Invoke(newValue);
        }

        public class SliderEvent : UnityEvent<float>
        {
        }
    }
}
