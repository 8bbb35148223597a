// Stand-in for the Unity engine (UnityEngine.UI.MaskableGraphic): a UI graphic that masks can clip.
namespace UnityEngine.UI
{
    public abstract class MaskableGraphic : Graphic
    {
    }
}
