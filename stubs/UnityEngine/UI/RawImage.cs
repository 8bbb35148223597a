// Stand-in for the Unity engine (UnityEngine.UI.RawImage): a UI image showing a texture; holds it.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        public Texture texture { get; set; }
    }
}
