// Stand-in for the Unity engine (UnityEngine.Canvas): the root of a UI; draws nothing, holds its settings.
namespace UnityEngine
{
    [RequireComponent(typeof(RectTransform))]
    public sealed class Canvas : Behaviour
    {
        public int sortingOrder { get; set; }

        public Camera worldCamera { get; set; }
    }
}
