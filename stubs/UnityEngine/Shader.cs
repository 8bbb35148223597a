// Stand-in for the Unity engine (UnityEngine.Shader): a named placeholder; no shader is compiled.
namespace UnityEngine
{
    public sealed class Shader : Object
    {
        // Unity returns null for an unknown name; every name is known here, as a blank placeholder.
        public static Shader Find(string name)
        {
            Shader shader = new Shader();
            shader.name = name;
            return shader;
        }
    }
}
