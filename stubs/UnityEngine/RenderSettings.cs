// Stand-in for the Unity engine (UnityEngine.RenderSettings): the scene's lighting settings; held, not
// applied. The skybox is a blank material, as a scene always has one.
using UnityEngine.Rendering;

namespace UnityEngine
{
    public sealed class RenderSettings
    {
        private static Material _skybox;

        public static float ambientIntensity { get; set; }

        public static Color ambientLight { get; set; }

        public static AmbientMode ambientMode { get; set; }

        public static Material skybox
        {
            get
            {
                if (_skybox == null)
                {
                    _skybox = new Material();
                }
                return _skybox;
            }
            set { _skybox = value; }
        }
    }
}
