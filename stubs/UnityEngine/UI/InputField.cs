// Stand-in for the Unity engine (UnityEngine.UI.InputField): a UI text field; holds its text and its
// end-of-edit event.
using UnityEngine.Events;

namespace UnityEngine.UI
{
    public class InputField : Selectable
    {
        private string _text = "";
        private SubmitEvent _onEndEdit = new SubmitEvent();

        public string text
        {
            get { return _text; }
            set { _text = value ?? ""; }
        }

        public SubmitEvent onEndEdit
        {
            get { return _onEndEdit; }
            set { _onEndEdit = value; }
        }

        public class SubmitEvent : UnityEvent<string>
        {
        }
    }
}
