// Stand-in for the Unity engine (UnityEngine.Light): lights nothing; holds its type, color and intensity.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Light : Behaviour
    {
        private LightType _type = LightType.Point;
        private Color _color = Color.white;
        private float _intensity = 1f;

        private LightType type
        {
            get { return _type; }
            set { _type = value; }
        }

        public Color color
        {
            get { return _color; }
            set { _color = value; }
        }

        public float intensity
        {
            get { return _intensity; }
            set { _intensity = value; }
        }

        // The layer filter is not kept: every light of the type on an active object is returned.
        public static Light[] GetLights(LightType type, int layer)
        {
            List<Light> lights = new List<Light>();
            foreach (Light light in Object.FindObjectsOfType<Light>())
            {
                if (light.type == type)
                {
                    lights.Add(light);
                }
            }
            return lights.ToArray();
        }
    }
}
