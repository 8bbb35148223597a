// Stand-in for the Unity engine (UnityEngine.UI.Button): a UI button; onClick calls its listeners when
// invoked.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class Button : Selectable
    {
        private ButtonClickedEvent _onClick = new ButtonClickedEvent();

        public ButtonClickedEvent onClick
        {
            get { return _onClick; }
            set { _onClick = value; }
        }

        public class ButtonClickedEvent : UnityEvent
        {
        }
    }
}
