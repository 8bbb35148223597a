// Stand-in for the Unity engine (UnityEngine.Material): a blank material; holds its shader, color and
// named colors and texture offsets.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Material : Object
    {
        private readonly Dictionary<string, Color> _colors = new Dictionary<string, Color>();
        private readonly Dictionary<string, Vector2> _textureOffsets = new Dictionary<string, Vector2>();
        private Shader _shader;

        internal Material()
        {
            _shader = Shader.Find("Standard");
        }

        public Shader shader
        {
            get { return _shader; }
            set { _shader = value; }
        }

        public Color color
        {
            get { return GetColor("_Color"); }
            set { SetColor("_Color", value); }
        }

        public Vector2 mainTextureOffset
        {
            get
            {
                Vector2 offset;
                return _textureOffsets.TryGetValue("_MainTex", out offset) ? offset : Vector2.zero;
            }
            set { SetTextureOffset("_MainTex", value); }
        }

        public Color GetColor(string name)
        {
            Color value;
            return _colors.TryGetValue(name, out value) ? value : new Color(0f, 0f, 0f, 0f);
        }

        public void SetColor(string name, Color value)
        {
            _colors[name] = value;
        }

        /// <summary>
        /// The value is dropped here, unlike Unity, which stores it on the material for the shader
        /// and GetFloat.
        /// </summary>
        public void SetFloat(string name, float value)
        {
        }

        public void SetTextureOffset(string name, Vector2 value)
        {
            _textureOffsets[name] = value;
        }
    }
}
