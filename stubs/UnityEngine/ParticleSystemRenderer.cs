// Stand-in for the Unity engine (UnityEngine.ParticleSystemRenderer): draws nothing; holds its settings.
namespace UnityEngine
{
    public sealed class ParticleSystemRenderer : Renderer
    {
        public float lengthScale { get; set; }
    }
}
